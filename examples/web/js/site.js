/* Site scripts the 001 panels call: MenuFramePanel's collapse button calls toggleVisible(id) for its
   content div (<id>_cnt) or the element it names. */
function toggleVisible(id) {
    var el = document.getElementById(id);
    if (!el) return;
    el.style.display = el.style.display == 'none' ? '' : 'none';
}
