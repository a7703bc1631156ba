/* Calendar names: id */
Calendar._DN = ['Minggu', 'Senin', 'Selasa', 'Rabu', 'Kamis', 'Jumat', 'Sabtu', 'Minggu'];
Calendar._SDN = ['Min', 'Sen', 'Sel', 'Rab', 'Kam', 'Jum', 'Sab', 'Min'];
Calendar._MN = ['Januari', 'Februari', 'Maret', 'April', 'Mei', 'Juni', 'Juli', 'Agustus', 'September', 'Oktober', 'November', 'Desember'];
Calendar._SMN = ['Jan', 'Feb', 'Mar', 'Apr', 'Mei', 'Jun', 'Jul', 'Agu', 'Sep', 'Okt', 'Nov', 'Des'];
Calendar._FD = 1;
Calendar._TT = { TODAY: 'Hari ini', PREV_MONTH: 'Bulan sebelumnya', NEXT_MONTH: 'Bulan berikutnya', PREV_YEAR: 'Tahun sebelumnya', NEXT_YEAR: 'Tahun berikutnya', CLOSE: 'Tutup' };
