/* Calendar names: de */
Calendar._DN = ['Sonntag', 'Montag', 'Dienstag', 'Mittwoch', 'Donnerstag', 'Freitag', 'Samstag', 'Sonntag'];
Calendar._SDN = ['So', 'Mo', 'Di', 'Mi', 'Do', 'Fr', 'Sa', 'So'];
Calendar._MN = ['Januar', 'Februar', 'März', 'April', 'Mai', 'Juni', 'Juli', 'August', 'September', 'Oktober', 'November', 'Dezember'];
Calendar._SMN = ['Jan', 'Feb', 'Mär', 'Apr', 'Mai', 'Jun', 'Jul', 'Aug', 'Sep', 'Okt', 'Nov', 'Dez'];
Calendar._FD = 1;
Calendar._TT = { TODAY: 'Heute', PREV_MONTH: 'Voriger Monat', NEXT_MONTH: 'Nächster Monat', PREV_YEAR: 'Voriges Jahr', NEXT_YEAR: 'Nächstes Jahr', CLOSE: 'Schließen' };
