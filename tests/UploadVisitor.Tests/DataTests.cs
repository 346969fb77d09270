/*
 * Checks the SQLite layer through the SQLiteHandle singleton and the mapping classes. The database
 * file must not be plain SQLite on disk and must hold six tables. Migration must add a column only
 * once, apostrophes must survive saves and lookups, log rows are removed by a Unix-seconds cutoff,
 * and the visitor hash is an MD5 of the joined fields. All tests share one database file, so each
 * clears the rows it uses before relying on them.
 */
using DS;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UploadVisitor.DS.Mapping;
using UploadVisitor.Model;
using Xunit;

namespace UploadVisitor.Tests
{
    public class DataTests
    {
        [Fact]
        public void DatabaseIsEncryptedAndHasItsTables()
        {
            SQLiteHandle db = SQLiteHandle.Instance;
            Assert.Equal(6, db.executeQuery("select name from sqlite_master where type='table'").Rows.Count);
            // Writing and reading are also checked through the second connection path.
            Assert.True(db.executeForOtherConn("insert or replace into USER values('u1','p','i')"));
            Assert.Equal("p", db.QueryForOtherConn("select PASSWORD from USER where USERNAME='u1'").Rows[0][0]);
            Assert.True(db.clear());
            // A plain SQLite file begins with the 15 ASCII bytes "SQLite format 3", so a different
            // header shows the stored file is not plain SQLite.
            byte[] head = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "database.db")).Take(15).ToArray();
            Assert.NotEqual("SQLite format 3", Encoding.ASCII.GetString(head));
        }

        [Fact]
        public void AddColumnMigratesAnOldIllegaltradeTable()
        {
            SQLiteHandle db = SQLiteHandle.Instance;
            // This recreates Illegaltrade in its older shape without a status column. addColumn
            // runs twice to show that the second call neither fails nor adds a duplicate column.
            db.executeNonQuery("drop table Illegaltrade; create table Illegaltrade(wangwang varchar(50), orderid varchar(20) primary key,type varchar(15))");
            db.addColumn();
            db.addColumn();
            Assert.Single(db.executeQuery("PRAGMA table_info(Illegaltrade)").Select("name = 'status'"));
        }

        [Fact]
        public void BaseInfoKeepsQuotedValues()
        {
            // Deleting first keeps a row left over from an earlier run from affecting the results.
            BaseInfoMapping.delete("b1");
            // Apostrophes in the name and content must round-trip unchanged.
            BaseInfoMapping.save("b1", "n'1", "it's");
            Assert.Equal("it's", BaseInfoMapping.GetBaseinfoById("b1"));
            BaseInfoMapping.update("b1", "c2");
            Assert.Equal("c2", BaseInfoMapping.GetBaseinfoByIdAndName("b1", "n'1"));
            // An update whose name does not match the row leaves its content as c2.
            BaseInfoMapping.update("b1", "other", "c3");
            Assert.Equal("c2", BaseInfoMapping.GetBaseinfoById("b1"));
            BaseInfoMapping.delete("b1");
            // A missing row reads as an empty string.
            Assert.Equal("", BaseInfoMapping.GetBaseinfoById("b1"));
        }

        [Fact]
        public void LogRowsAreAddedAndDeletedByTime()
        {
            SQLiteHandle db = SQLiteHandle.Instance;
            db.executeNonQuery("delete from LOG");
            new Log("task", 2, "it's a message", DateTime.Now).AddLog();
            Assert.Equal("it's a message", db.executeQuery("select MSG from LOG where LOGLEV = 2").Rows[0][0]);
            // A non-numeric cutoff removes nothing, and a cutoff an hour in the past keeps the new
            // row, so one row remains. A cutoff an hour ahead then removes it.
            Log.deleteLog("abc");
            Log.deleteLog(DateTimeOffset.Now.AddHours(-1).ToUnixTimeSeconds().ToString());
            Assert.Equal(1, db.executeQuery("select * from LOG").Rows.Count);
            Log.deleteLog(DateTimeOffset.Now.AddHours(1).ToUnixTimeSeconds().ToString());
            Assert.Equal(0, db.executeQuery("select * from LOG").Rows.Count);
        }

        [Fact]
        public void VisitorHashIsTheMd5OfItsFields()
        {
            var v = new Visitor { cityName = "杭州", device = 1, itemId = "1001", oid = 7, preSeKeyword = "鞋", srcGrpName = "g", visitTimestamp = "123", wangwang = "ww" };
            v.setMd5Value();
            // The expected input joins cityName, device, itemId, oid, preSeKeyword, srcGrpName,
            // visitTimestamp and wangwang in that order with no separators. BitConverter gives
            // uppercase hex, so md5 must be uppercase hex too.
            byte[] md5 = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("杭州11001" + "7鞋g123ww"));
            Assert.Equal(BitConverter.ToString(md5).Replace("-", ""), v.md5);
            string first = v.md5;
            // Changing any one field must give a new hash.
            v.wangwang = "other";
            v.setMd5Value();
            Assert.NotEqual(first, v.md5);
        }
    }
}
