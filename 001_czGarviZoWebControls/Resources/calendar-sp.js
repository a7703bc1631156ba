/* Calendar names: sp */
Calendar._DN = ['Domingo', 'Lunes', 'Martes', 'Miércoles', 'Jueves', 'Viernes', 'Sábado', 'Domingo'];
Calendar._SDN = ['Dom', 'Lun', 'Mar', 'Mié', 'Jue', 'Vie', 'Sáb', 'Dom'];
Calendar._MN = ['Enero', 'Febrero', 'Marzo', 'Abril', 'Mayo', 'Junio', 'Julio', 'Agosto', 'Septiembre', 'Octubre', 'Noviembre', 'Diciembre'];
Calendar._SMN = ['Ene', 'Feb', 'Mar', 'Abr', 'May', 'Jun', 'Jul', 'Ago', 'Sep', 'Oct', 'Nov', 'Dic'];
Calendar._FD = 1;
Calendar._TT = { TODAY: 'Hoy', PREV_MONTH: 'Mes anterior', NEXT_MONTH: 'Mes siguiente', PREV_YEAR: 'Año anterior', NEXT_YEAR: 'Año siguiente', CLOSE: 'Cerrar' };
