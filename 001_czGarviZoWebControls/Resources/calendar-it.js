/* Calendar names: it */
Calendar._DN = ['Domenica', 'Lunedì', 'Martedì', 'Mercoledì', 'Giovedì', 'Venerdì', 'Sabato', 'Domenica'];
Calendar._SDN = ['Dom', 'Lun', 'Mar', 'Mer', 'Gio', 'Ven', 'Sab', 'Dom'];
Calendar._MN = ['Gennaio', 'Febbraio', 'Marzo', 'Aprile', 'Maggio', 'Giugno', 'Luglio', 'Agosto', 'Settembre', 'Ottobre', 'Novembre', 'Dicembre'];
Calendar._SMN = ['Gen', 'Feb', 'Mar', 'Apr', 'Mag', 'Giu', 'Lug', 'Ago', 'Set', 'Ott', 'Nov', 'Dic'];
Calendar._FD = 1;
Calendar._TT = { TODAY: 'Oggi', PREV_MONTH: 'Mese precedente', NEXT_MONTH: 'Mese successivo', PREV_YEAR: 'Anno precedente', NEXT_YEAR: 'Anno successivo', CLOSE: 'Chiudi' };
