/*
 * One item's id, price, picture, seller name and title, each mapped to a DS column of the same
 * name with identical flags.
 */
namespace UploadVisitor.Model
{
    /// <summary>
    /// 调起新版流量器后，进入的宝贝信息
    /// </summary>
    class ItemInfo
    {
        [global::DS.Column("itemId", false, true)]
        public string itemId { get; set; }
        [global::DS.Column("reservePrice", false, true)]
        public double reservePrice { get; set; }
        [global::DS.Column("pictUrl", false, true)]
        public string pictUrl { get; set; }
        [global::DS.Column("wangwang", false, true)]
        public string wangwang { get; set; }
        [global::DS.Column("title", false, true)]
        public string title { get; set; }
    }
}
