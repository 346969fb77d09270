/*
 * One visitor record, mapped to DS columns and serialized to JSON with every public property
 * included unless opted out. setMd5Value derives a fingerprint from a fixed subset of fields and
 * stores it in md5. Fields outside that subset, such as ip, title, visitTime, price, picture and
 * createTime, do not affect the hash.
 */
using System.Security.Cryptography;
using System.Text;
using UploadVisitor;
using DS;
using Newtonsoft.Json;
using System;
using System.IO;
using UploadVisitor.Common;
using System.Reflection;
using UploadVisitor.Utils;

namespace UploadVisitor.Model
{
    [JsonObject(MemberSerialization.OptOut)]
    class Visitor
    {

        [global::DS.Column("visitTime")]
        public string visitTime
        {
            get;
            set;
        }

        [global::DS.Column("visitTimestamp")]
        public string visitTimestamp
        {
            get;
            set;
        }

        [global::DS.Column("preSeKeyword")]
        public string preSeKeyword
        {
            get;
            set;
        }
        [global::DS.Column("srcGrpName")]
        public string srcGrpName
        {
            get;
            set;
        }


        [global::DS.Column("title")]
        public string title
        {
            get;
            set;
        }

        [global::DS.Column("itemId")]
        public string itemId
        {
            get;
            set;
        }

        [global::DS.Column("cityName")]
        public string cityName
        {
            get;
            set;
        }
        [global::DS.Column("oid")]
        public long oid
        {
            get;
            set;
        }
        [global::DS.Column("wangwang")]
        public string wangwang
        {
            get;
            set;
        }
        [global::DS.Column("ip")]
        public string ip
        {
            get;
            set;
        }
        [global::DS.Column("device")]
        public long device
        {
            get;
            set;
        }
        [global::DS.Column("md5")]
        public string md5
        {
            get;
            set;
        }
        [global::DS.Column("createTime")]
        public DateTime createTime 
        {
            get;
            set;
        }
        [global::DS.Column("reservePrice")]
        public double reservePrice
        {
            get;
            set;
        }
        [global::DS.Column("pictUrl")]
        public string pictUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Joins cityName, device, itemId, oid, preSeKeyword, srcGrpName, visitTimestamp and
        /// wangwang in that order with no separators, so null strings count as empty. Boundaries
        /// can therefore blur: itemId "12" with oid 3 and itemId "1" with oid 23 both give
        /// "...123...". Changing the field order changes every stored hash.
        /// </summary>
        public void setMd5Value()
        {
            StringBuilder temp = new StringBuilder();
            Type type = GetType();
            PropertyInfo[] props = type.GetProperties();
            if ((props?.Length ?? 0) == 0)
                return;
            temp.Append(cityName??"");
            temp.Append(device);
            temp.Append(itemId??"");
            temp.Append(oid);
            temp.Append(preSeKeyword??"");
            temp.Append(srcGrpName??"");
            temp.Append(visitTimestamp??"");
            temp.Append(wangwang);

            MD5 md5 = MD5.Create();
            // UTF-8 bytes are hashed, and the 16-byte digest becomes 32 uppercase hex characters
            // through "X2".
            byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(temp.ToString()));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                sb.Append(s[i].ToString("X2"));
            }
            this.md5 = sb.ToString();
        }
    }
}
