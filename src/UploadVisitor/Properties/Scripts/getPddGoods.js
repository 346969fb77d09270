Array.prototype.map.call(document.querySelectorAll('.goods'), function (e) {
    return { goods_id: e.getAttribute('data-goods-id'), ad: e.getAttribute('data-ad') };
})
