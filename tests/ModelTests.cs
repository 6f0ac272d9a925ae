/*
 * Checks Common_Func and MD5Encrypt.MD5 on fixed inputs, and the CSV export through the real save
 * dialog. Export builds a three-row grid and a two-row table, then starts a background task that
 * answers the dialogs through Desktop while DataGridViewToExcel blocks the test thread, and
 * finally reads the written file.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Model;
using Sunny.UI;
using Xunit;

namespace Tests
{
    public class ModelTests
    {
        Common_Func func = new Common_Func();

        [Fact]
        public void CRC8_is_crc8_maxim_over_the_first_len_bytes()
        {
            // Only the first 9 bytes count, so the trailing x must not change the result.
            Assert.Equal(0xA1, func.CRC8(Encoding.ASCII.GetBytes("123456789x"), 9));
        }

        [Fact]
        public void ValueByBit_reads_one_bit_and_false_outside_0_to_7()
        {
            // 0x05 is binary 101: bit 2 set, bit 1 clear.
            Assert.True(func.ValueByBit(0x05, 2));
            Assert.False(func.ValueByBit(0x05, 1));
            Assert.True(func.ValueByBit(0x80, 7));
            // Bit numbers outside 0 to 7 give false rather than throwing.
            Assert.False(func.ValueByBit(0xFF, 32));
            Assert.False(func.ValueByBit(0xFF, -1));
        }

        [Fact]
        public void Create_Id_is_tool_id_then_unix_seconds()
        {
            long before = DateTimeOffset.Now.ToUnixTimeSeconds();
            string id = func.Create_Id("T01");
            // Substring(3) drops the three-character tool id; the seconds must lie between the
            // readings taken before and after.
            long seconds = long.Parse(id.Substring(3));
            Assert.StartsWith("T01", id);
            Assert.InRange(seconds, before, DateTimeOffset.Now.ToUnixTimeSeconds());
        }

        [Fact]
        public void MD5_of_text_gives_32_or_16_characters_and_nothing_for_empty_text()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Encrypt.MD5.Encrypt("abc"));
            // The 16-character form is characters 8 to 23 of the 32-character one.
            Assert.Equal("3cd24fb0d6963f7d", MD5Encrypt.MD5.Encrypt("abc", 16));
            Assert.Equal("", MD5Encrypt.MD5.Encrypt(""));
        }

        [Fact]
        public void MD5_of_a_file_and_of_a_stream()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "abc");
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Encrypt.MD5.AbstractFile(path));
            // The file is held open for reading elsewhere, so AbstractFile must still be able to
            // open it.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))   // another reader has it open
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Encrypt.MD5.AbstractFile(path));
            using (var stream = new MemoryStream(Encoding.ASCII.GetBytes("xabc")))
            {
                // Hashing starts at the stream's current position, so the leading x is skipped.
                stream.Position = 1;
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Encrypt.MD5.AbstractFile(stream));
            }
        }

        /// <summary>Exports through the real save dialog, answered on the display, and gives the CSV's lines.</summary>
        string[] Export(bool all_flg)
        {
            var grid = new UIDataGridView();
            grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "cb_check" });
            grid.Columns.Add("batch", "批号");
            grid.Columns.Add("result", "结果");
            grid.Rows.Add(true, "B1", "PASS");
            // B2 is unticked, so only B1 and B3 count when all_flg is false.
            grid.Rows.Add(false, "B2", "FAIL");
            grid.Rows.Add(true, "B3", "PASS");
            var table = new DataTable();
            // This first column is not written, as the expected header shows.
            table.Columns.Add("ID");
            table.Columns.Add("批号");
            table.Columns.Add("结果");
            table.Rows.Add("1", "T1", "PASS");
            table.Rows.Add("2", "T2", "FAIL");

            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            var user = Task.Run(() =>
            {
                string dialog = Desktop.Window("保存为Excel文件");
                System.Threading.Thread.Sleep(500);   // until the file name box has the focus
                // Selects any proposed name so the typed path replaces it.
                Desktop.Xdo("key --window " + dialog + " ctrl+a");
                Desktop.Xdo("type --window " + dialog + " " + path);
                Desktop.Xdo("key --window " + dialog + " Return");
                string create = Desktop.Window("OK");   // 文件不存在，是否创建
                Desktop.Xdo("key --window " + create + " Return");
                Desktop.Xdo("key --window " + Desktop.Window("OK", 10, create) + " Return");   // 保存成功
            });
            func.DataGridViewToExcel(all_flg, grid, table);
            // Rethrows any failure of the dialog task here.
            user.Wait();
            return File.ReadAllLines(path);
        }

        [Fact]
        public void DataGridViewToExcel_writes_every_row_of_the_table()
        {
            // With all_flg true the table's rows are written, not the grid's; each data cell gets
            // a tab and then a comma.
            Assert.Equal(new[] { "批号,结果,", "T1\t,PASS\t,", "T2\t,FAIL\t," }, Export(true));
        }

        [Fact]
        public void DataGridViewToExcel_writes_the_ticked_rows_of_the_grid()
        {
            Assert.Equal(new[] { "批号,结果,", "B1\t,PASS\t,", "B3\t,PASS\t," }, Export(false));
        }
    }
}
