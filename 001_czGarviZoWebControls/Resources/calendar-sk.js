/* Calendar names: sk */
Calendar._DN = ['Nedeľa', 'Pondelok', 'Utorok', 'Streda', 'Štvrtok', 'Piatok', 'Sobota', 'Nedeľa'];
Calendar._SDN = ['Ne', 'Po', 'Ut', 'St', 'Št', 'Pi', 'So', 'Ne'];
Calendar._MN = ['Január', 'Február', 'Marec', 'Apríl', 'Máj', 'Jún', 'Júl', 'August', 'September', 'Október', 'November', 'December'];
Calendar._SMN = ['Jan', 'Feb', 'Mar', 'Apr', 'Máj', 'Jún', 'Júl', 'Aug', 'Sep', 'Okt', 'Nov', 'Dec'];
Calendar._FD = 1;
Calendar._TT = { TODAY: 'Dnes', PREV_MONTH: 'Predchádzajúci mesiac', NEXT_MONTH: 'Nasledujúci mesiac', PREV_YEAR: 'Predchádzajúci rok', NEXT_YEAR: 'Nasledujúci rok', CLOSE: 'Zavrieť' };
