// Stand-in for the cloud service's client (CH_TEST_SYSTEM.CHTS), which can't be had: it works on the
// cloud MySQL database named by the connection string "ch_data", with the tables of schema.sql.
using System.Configuration;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace CH_TEST_SYSTEM
{
    public class CHTS
    {
        private static MySqlCommand Command(MySqlConnection conn, string sql, params object[] values)
        {
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd;
        }

        private static MySqlConnection Open()
        {
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["ch_data"].ConnectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 上传一条PCBA测试结果，返回保存的行数
        /// </summary>
        public int Insert_Bp_Pcba_Test_Data(string batch_no, string p_id, string p_style, string result, string fail_reason)
        {
            using (MySqlConnection conn = Open())
            {
                return Command(conn, "INSERT INTO bp_pcba_test_data (batch_no,p_id,p_style,result,fail_reason) VALUES (@p0,@p1,@p2,@p3,@p4)",
                    batch_no, p_id, p_style, result, fail_reason).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 检查软件更新：云端记录的最新版本与当前版本不同时提示
        /// </summary>
        public void software_update(string _name, string ver, Form fm)
        {
            object newest;
            using (MySqlConnection conn = Open())
            {
                newest = Command(conn, "SELECT ver FROM software_version WHERE name=@p0 ORDER BY id DESC LIMIT 1", _name).ExecuteScalar();
            }
            if (newest != null && newest.ToString() != ver)
            {
                MessageBox.Show(fm, "发现新版本 " + newest + "，当前版本 " + ver + "，请更新软件", "软件更新");
            }
        }
    }
}
