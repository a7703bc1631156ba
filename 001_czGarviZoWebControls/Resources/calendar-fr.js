/* Calendar names: fr */
Calendar._DN = ['Dimanche', 'Lundi', 'Mardi', 'Mercredi', 'Jeudi', 'Vendredi', 'Samedi', 'Dimanche'];
Calendar._SDN = ['Dim', 'Lun', 'Mar', 'Mer', 'Jeu', 'Ven', 'Sam', 'Dim'];
Calendar._MN = ['Janvier', 'Février', 'Mars', 'Avril', 'Mai', 'Juin', 'Juillet', 'Août', 'Septembre', 'Octobre', 'Novembre', 'Décembre'];
Calendar._SMN = ['Jan', 'Fév', 'Mar', 'Avr', 'Mai', 'Jui', 'Jui', 'Aoû', 'Sep', 'Oct', 'Nov', 'Déc'];
Calendar._FD = 1;
Calendar._TT = { TODAY: 'Aujourd\'hui', PREV_MONTH: 'Mois précédent', NEXT_MONTH: 'Mois suivant', PREV_YEAR: 'Année précédente', NEXT_YEAR: 'Année suivante', CLOSE: 'Fermer' };
