/*
 * Runs an SQL query against a MySQL database and returns the rows as a DataTable. The connection
 * string comes from the ch_data config entry, falling back to the built-in string. One static
 * connection is shared by every instance, and each call opens it and closes it again.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using System.Windows.Forms;

namespace DAL
{
    public class Mysql_Function
    {
        /// <summary>
        ///阿里云mysql数据库
        /// </summary>
        private static string connectStr = "server=203.0.113.10;port=3306;database=ch_data";
        private static MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["ch_data"]?.ConnectionString ?? connectStr);
        public DataTable Common_sql(string sql)
        {
            //连接用完后及时关闭，造成一直提示错误，
            //打开连接
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            DataTable mytable_all = new DataTable();
            try
            {
                DataSet myset = new DataSet();
                MySqlDataAdapter myadapter = new MySqlDataAdapter(sql, conn);
                myadapter.Fill(myset, "result");
                mytable_all = myset.Tables["result"];
            }
            catch (ArgumentNullException e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                // Runs even when Fill throws, so the next call reopens the connection. Exceptions
                // other than ArgumentNullException still reach the caller.
                conn.Close();
            }
            return mytable_all;
        }

    }

}
