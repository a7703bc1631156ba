/* CollapsePanel client side: im_cp_expcol(clientID) shows or hides the panel's content (<id>_cnt) and
   footer (<id>_ft), swaps the header icon (<id>_img, attributes im_csrc / im_esrc) and keeps the state in
   the hidden field <id>_hf ("1" collapsed, "0" expanded) that the control reads back on postback. */
function im_cp_expcol(id) {
    var hf = document.getElementById(id + '_hf');
    var cnt = document.getElementById(id + '_cnt');
    var collapse = hf ? hf.value != '1' : (cnt && cnt.style.display != 'none');

    if (cnt) cnt.style.display = collapse ? 'none' : '';
    var ft = document.getElementById(id + '_ft');
    if (ft) ft.style.display = collapse ? 'none' : '';

    var img = document.getElementById(id + '_img');
    if (img) {
        var src = img.getAttribute(collapse ? 'im_esrc' : 'im_csrc');
        if (src) img.src = src;
    }
    if (hf) hf.value = collapse ? '1' : '0';
}
