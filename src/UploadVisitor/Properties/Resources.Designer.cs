namespace UploadVisitor.Properties
{
    /// <summary>
    /// 页面脚本资源（Resources.resx）
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("UploadVisitor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// 在页面中定义 findTbItemId(id)
        /// </summary>
        internal static string clientTaskFindItemId => ResourceManager.GetString("clientTaskFindItemId");

        /// <summary>
        /// 取页面中的宝贝信息
        /// </summary>
        internal static string getTbItemInfo => ResourceManager.GetString("getTbItemInfo");

        /// <summary>
        /// 取拼多多搜索页中的商品
        /// </summary>
        internal static string getPddGoods => ResourceManager.GetString("getPddGoods");
    }
}
