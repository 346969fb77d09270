/*
 * Writes objects to SQLite by reflection: the table is the object's type name, and the columns are
 * its properties marked with ColumnAttribute. Both insert and delete build SQL text and pass it to
 * SQLiteHandle.Instance.executeNonQuery.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;

namespace DS.Mapping
{
    /// <summary>
    /// 按类型名对应表、按 Column 特性对应列的插入和删除
    /// </summary>
    class DataAccess
    {
        public bool insert(object obj)
        {
            List<string> columns = new List<string>();
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            foreach (PropertyInfo p in obj.GetType().GetProperties())
            {
                ColumnAttribute column = p.GetCustomAttribute<ColumnAttribute>();
                // Properties without the attribute, or marked Ignore or ReadOnly, are left out of
                // both the column list and the parameters.
                if (column == null || column.Ignore || column.ReadOnly)
                {
                    continue;
                }
                columns.Add(column.Name);
                parameters.Add(new SQLiteParameter("@" + column.Name, p.GetValue(obj)));
            }
            // For columns a and b on type X this gives "insert into X(a,b) values(@a,@b)". Each
            // placeholder matches a parameter named in the loop above.
            string sql = $"insert into {obj.GetType().Name}({string.Join(",", columns)}) values(@{string.Join(",@", columns)})";
            return SQLiteHandle.Instance.executeNonQuery(sql, parameters.ToArray());
        }

        public bool delete<T>(string condition)
        {
            // The condition is appended after "where 1=1 ", so it must begin with a connective
            // such as "and ...". An empty condition deletes every row of T's table.
            return SQLiteHandle.Instance.executeNonQuery($"delete from {typeof(T).Name} where 1=1 {condition}");
        }
    }
}
