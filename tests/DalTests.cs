/*
 * Checks Sqlite_Operate against a SQLite file in the working directory and against the cloud MySQL
 * database named by the connection string ch_data. Each test gets a new instance and so a new
 * empty directory, so no local record carries over. Cloud tests use unique batch and software
 * names, so rows left by other runs don't matter.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using DAL;
using MySql.Data.MySqlClient;
using Xunit;

namespace Tests
{
    public class DalTests
    {
        /// <summary>
        /// Relative name: Check_database is expected to make this file in the current directory.
        /// </summary>
        const string db = "BP_PCBA_TEST.db3";
        /// <summary>
        /// 21 values; the read-back test shows the first lands in 批号 and the last in 结果.
        /// </summary>
        const string values = "'B1','P1','10','3.3','OK','100','OK','OK','OK','OK','OK','OK','OK','OK','OK','OK','OK','OK','OK','5','PASS'";
        Sqlite_Operate sqlite = new Sqlite_Operate();

        public DalTests()
        {
            // Sets the process-wide current directory to a new temporary folder, so the database
            // file starts absent.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        int Rows()
        {
            return sqlite.Common_sql("SELECT * FROM bp_pcba_test_data").Rows.Count;
        }

        [Fact]
        public void Check_database_makes_the_database_and_its_table()
        {
            sqlite.Check_database();
            Assert.True(File.Exists(db));
            Assert.Equal(0, Rows());
        }

        [Fact]
        public void Check_database_adds_the_table_to_a_file_that_lacks_it_and_keeps_an_existing_one()
        {
            // The file already exists with an unrelated table, so Check_database must add the
            // missing table instead of making the file.
            SQLiteConnection.CreateFile(db);
            sqlite.Sql_insert("CREATE TABLE other (x)");
            sqlite.Check_database();
            Assert.True(sqlite.Save_data(values));
            // A second call must keep the table and its saved row.
            sqlite.Check_database();
            Assert.Equal(1, Rows());
        }

        [Fact]
        public void Save_data_stores_a_record_and_Common_sql_reads_it()
        {
            sqlite.Check_database();
            Assert.True(sqlite.Save_data(values));
            DataTable table = sqlite.Common_sql("SELECT 批号, 结果 FROM bp_pcba_test_data");
            Assert.Equal("B1", table.Rows[0]["批号"]);
            Assert.Equal("PASS", table.Rows[0]["结果"]);
        }

        [Fact]
        public void Save_data_is_false_for_a_wrong_number_of_values()
        {
            sqlite.Check_database();
            // Two values where 21 are needed: Save_data gives false without throwing and stores
            // nothing.
            Assert.False(sqlite.Save_data("'B1','P1'"));
            Assert.Equal(0, Rows());
        }

        [Fact]
        public void Sql_insert_gives_the_rows_changed()
        {
            sqlite.Check_database();
            sqlite.Save_data(values);
            sqlite.Save_data(values);
            // Both saved rows change, so 2.
            Assert.Equal(2, sqlite.Sql_insert("UPDATE bp_pcba_test_data SET 结果='FAIL'"));
        }

        [Fact]
        public void Save_Data_To_Cloud_stores_one_row_that_Mysql_Function_reads_back()
        {
            string batch = Guid.NewGuid().ToString("N");
            var cloud = new Mysql_Function();
            // COUNT(*) comes back as a long, hence the cast below.
            object before = cloud.Common_sql("SELECT COUNT(*) FROM bp_pcba_test_data").Rows[0][0];
            Assert.Equal(1, sqlite.Save_Data_To_Cloud(batch, "P1", "BP-01", "FAIL", "气泵测试"));
            Assert.Equal((long)before + 1, cloud.Common_sql("SELECT COUNT(*) FROM bp_pcba_test_data").Rows[0][0]);
            // The newest id is this upload's row, checked field by field.
            DataTable table = cloud.Common_sql("SELECT batch_no, p_id, p_style, result, fail_reason FROM bp_pcba_test_data ORDER BY id DESC LIMIT 1");
            Assert.Equal(new object[] { batch, "P1", "BP-01", "FAIL", "气泵测试" }, table.Rows[0].ItemArray);
        }

        [Fact]
        public void SoftWare_Update_tells_of_another_version_and_not_of_the_recorded_one()
        {
            string name = Guid.NewGuid().ToString("N");
            using (var conn = new MySqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ch_data"].ConnectionString))
            {
                conn.Open();
                // 1.1 is inserted after 1.0, so it is the newest record for this name.
                var cmd = new MySqlCommand("INSERT INTO software_version (name, ver) VALUES (@n, '1.0'), (@n, '1.1')", conn);
                cmd.Parameters.AddWithValue("@n", name);
                cmd.ExecuteNonQuery();
            }
            var user = Desktop.Confirm("软件更新", 3);
            // Same as the newest version: no update message may appear.
            sqlite.SoftWare_Update(name, "1.1", null);
            Assert.False(user.Result);
            user = Desktop.Confirm("软件更新");
            // Differs from the newest: the message must appear and be answered.
            sqlite.SoftWare_Update(name, "1.0", null);
            Assert.True(user.Result);
        }

        [Fact]
        public void Get_Test_Item_Name_names_each_item()
        {
            var uart = new Uart_Data_Deal();
            Assert.Equal("气泵测试", uart.Get_Test_Item_Name((int)Uart_Data_Deal.Test_Item_Index.ITEM_CHK_PUMP));
            Assert.Equal("低电压测试", uart.Get_Test_Item_Name((int)Uart_Data_Deal.Test_Item_Index.ITEM_CHK_LOW_BAT));
        }
    }
}
