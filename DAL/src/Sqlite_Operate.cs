/*
 * Keeps PCBA test results in a local SQLite file, BP_PCBA_TEST.db3, and passes software update and
 * cloud upload requests on to a CHTS object. Check_database should run first so that the
 * bp_pcba_test_data table exists. Save_data builds an INSERT from the caller's values and runs it
 * through Sql_insert, while Common_sql reads rows back. Both use one connection, which is left
 * closed after each statement.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

using System.Windows.Forms;
using CH_TEST_SYSTEM;
namespace DAL
{
    public class Sqlite_Operate
    {

        CHTS cts = new CHTS();
        public void SoftWare_Update(string _name, string ver, Form fm)
        {
            cts.software_update(_name, ver, fm);
        }


        /// <summary>
        /// Returns whatever count Insert_Bp_Pcba_Test_Data reports; nothing is written to the local
        /// database here.
        /// </summary>
        public int Save_Data_To_Cloud(string batch_no,string p_id,string p_style,string result,string fail_reason)
        {
            return (cts.Insert_Bp_Pcba_Test_Data(batch_no, p_id, p_style, result, fail_reason));
        }

        //建立连接库
        private SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection("Data Source=BP_PCBA_TEST.db3;Pooling=true;FailIfMissing=false");


        /// <summary>
        /// 判断数据库和表是否存在，若不存在则新建数据库或表
        /// </summary>
        public void Check_database()
        {
            //判断数据库文件是否存在
            if (File.Exists("BP_PCBA_TEST.db3"))  
            {
                // Lists the table names in sqlite_master and filters them for bp_pcba_test_data; a
                // count of zero means the file exists without the table.
                int cnt = Common_sql("SELECT name FROM sqlite_master  where type='table'").Select("name='bp_pcba_test_data'").Length;
                if (cnt == 0)
                {
                    Sql_insert("CREATE TABLE [bp_pcba_test_data] ([ID] INTEGER PRIMARY KEY NOT NULL ," +
                    "[时间] TimeStamp NOT NULL DEFAULT (datetime('now','localtime')),[批号],[产品ID],[工作电流],[工作电压],[按键],[零点频率],[显示],[语音],[气泵一],[气泵二],[气泵三],[电磁阀一],[电磁阀二],[电磁阀三],[电磁阀四],[红色背光],[绿色背光],[DC],[低电],[待机电流]" +
                    ",[结果])");  //判断表是否存在，不存在则新建一个表
                }
            }
            else
            {
                // Creates an empty file; the table is then added through Sql_insert, which opens
                // the connection itself.
                SQLiteConnection.CreateFile("BP_PCBA_TEST.db3");//如果数据库不存在则建立一个
                Sql_insert("CREATE TABLE [bp_pcba_test_data] ([ID] INTEGER PRIMARY KEY NOT NULL ," +
                    "[时间] TimeStamp NOT NULL DEFAULT (datetime('now','localtime')),[批号],[产品ID],[工作电流],[工作电压],[按键],[零点频率],[显示],[语音],[气泵一],[气泵二],[气泵三],[电磁阀一],[电磁阀二],[电磁阀三],[电磁阀四],[红色背光],[绿色背光],[DC],[低电],[待机电流]" +
                    ",[结果])");  //建表时若不建主键，插入语句报错
            }
        }
        /// <summary>
        /// 插入语句
        /// </summary>
        /// <param name="sql_insert_str"></param>
        /// <returns></returns>
        public int Sql_insert(string sql_insert_str)
        {
            Console.WriteLine("sql_insert_str: " + sql_insert_str);
            // Opens the shared connection only if it is not already open. The finally block closes
            // it again, so every call leaves it closed even when ExecuteNonQuery throws, and that
            // exception still reaches the caller.
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            SQLiteCommand command = conn.CreateCommand();
            command.CommandText = sql_insert_str;
            int r;
            try
            {
                r = command.ExecuteNonQuery();
            }
            finally
            {
                command.Dispose();
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            return r;
        }

        /// <summary>
        /// Holds the last query result; if a later Common_sql call catches an
        /// ArgumentNullException, this earlier table is returned again.
        /// </summary>
        public DataTable mytable_all = new DataTable();
        /// <summary>
        /// 通用SQL查询函数
        /// </summary>
        /// <param name="sql"></param>
        public DataTable Common_sql(string sql)
        {
            try
            {
                DataSet myset = new DataSet();
                // The connection is not opened here; the adapter's Fill opens a closed connection
                // for the query and closes it afterwards.
                SQLiteDataAdapter myadapter = new SQLiteDataAdapter(sql, conn);
                myadapter.Fill(myset, "result");
                mytable_all = myset.Tables["result"];
            }
            catch (ArgumentNullException e)
            {
                MessageBox.Show(e.Message);
            }
            return mytable_all;
        }

        /// <summary>
        /// 保存临时数据，Sql插入联合函数
        /// </summary>
        /// <param name="sql"></param>
        public bool Save_data(string sql)
        {
            Console.WriteLine("拼接：" + sql);
            try
            {
                // The sql argument must hold 21 comma-separated values in the column order below,
                // with any quoting included, because it is pasted straight into VALUES. True comes
                // back only when exactly one row was affected, and any exception gives false.
                string sql_str = "INSERT INTO bp_pcba_test_data ('批号','产品ID','工作电流','工作电压','按键','零点频率','显示','语音','气泵一','气泵二','气泵三','电磁阀一','电磁阀二','电磁阀三','电磁阀四','红色背光','绿色背光','DC','低电','待机电流',"
               + "'结果') VALUES (" + sql + ")";
                Console.WriteLine("插入sql：" + sql_str);
                if (Sql_insert(sql_str) == 1)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }

        }

    }

}
