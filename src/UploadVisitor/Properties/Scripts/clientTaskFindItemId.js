// Defines findTbItemId(id) in the search page: index is the organic hit's 1-based position among
// all items on the page, index_ad the ad hit's position among the ads, 0 when absent.
function findTbItemId(id) {
    if (!window.g_page_config) {
        return null;
    }
    var items = g_page_config.mods.itemlist.data.auctions;
    var r = { isOk: true, index: 0, index_ad: 0, totals: items.length, totals_ad: 0 };
    for (var i = 0; i < items.length; i++) {
        var ad = items[i].p4p == 1;
        if (ad) {
            r.totals_ad++;
        }
        if (items[i].nid == id) {
            if (ad && !r.index_ad) {
                r.index_ad = r.totals_ad;
            } else if (!ad && !r.index) {
                r.index = i + 1;
            }
        }
    }
    return r;
}
