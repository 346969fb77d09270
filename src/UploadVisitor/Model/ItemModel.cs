/*
 * Plain holder for an item id, price and picture URL.
 */
using DS;
using DS.Mapping;
using UploadVisitor.DS.Mapping;

namespace UploadVisitor.Model
{
    class ItemModel
    {
        public string itemId { get; set; }
        public double reservePrice { get; set; }
        public string pictUrl { get; set; }
    }
    
}
