(window.g_page_config ? g_page_config.mods.itemlist.data.auctions : []).map(function (a) {
    return { nid: a.nid, nick: a.nick, raw_title: a.raw_title, pic_url: a.pic_url, view_price: a.view_price, p4p: a.p4p == 1 ? "1" : "0" };
})
