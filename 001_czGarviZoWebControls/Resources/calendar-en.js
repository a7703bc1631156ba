/* Calendar names: en */
Calendar._DN = ['Sunday', 'Monday', 'Tuesday', 'Wednesday', 'Thursday', 'Friday', 'Saturday', 'Sunday'];
Calendar._SDN = ['Sun', 'Mon', 'Tue', 'Wed', 'Thu', 'Fri', 'Sat', 'Sun'];
Calendar._MN = ['January', 'February', 'March', 'April', 'May', 'June', 'July', 'August', 'September', 'October', 'November', 'December'];
Calendar._SMN = ['Jan', 'Feb', 'Mar', 'Apr', 'May', 'Jun', 'Jul', 'Aug', 'Sep', 'Oct', 'Nov', 'Dec'];
Calendar._FD = 0;
Calendar._TT = { TODAY: 'Today', PREV_MONTH: 'Previous month', NEXT_MONTH: 'Next month', PREV_YEAR: 'Previous year', NEXT_YEAR: 'Next year', CLOSE: 'Close' };
