/* Calendar names: cs */
Calendar._DN = ['Neděle', 'Pondělí', 'Úterý', 'Středa', 'Čtvrtek', 'Pátek', 'Sobota', 'Neděle'];
Calendar._SDN = ['Ne', 'Po', 'Út', 'St', 'Čt', 'Pá', 'So', 'Ne'];
Calendar._MN = ['Leden', 'Únor', 'Březen', 'Duben', 'Květen', 'Červen', 'Červenec', 'Srpen', 'Září', 'Říjen', 'Listopad', 'Prosinec'];
Calendar._SMN = ['Led', 'Úno', 'Bře', 'Dub', 'Kvě', 'Čer', 'Čer', 'Srp', 'Zář', 'Říj', 'Lis', 'Pro'];
Calendar._FD = 1;
Calendar._TT = { TODAY: 'Dnes', PREV_MONTH: 'Předchozí měsíc', NEXT_MONTH: 'Další měsíc', PREV_YEAR: 'Předchozí rok', NEXT_YEAR: 'Další rok', CLOSE: 'Zavřít' };
