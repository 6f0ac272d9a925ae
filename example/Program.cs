/*
 * Runs the DAL and Model calls in the order the test tool would, with port, batch number, product
 * ID and software version from the command line. Two local records are saved, printed, loaded into
 * a grid and exported; one result is uploaded and read back, the version is checked, and a frame
 * is sent on a port that the first open_port call opens and the second closes.
 */
using System;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using DAL;
using Model;
using Sunny.UI;

// 示例：按测试工具的调用方式使用 DAL 和 Model。参数：串口 批号 产品ID 软件版本
class Program
{
    static void Main(string[] args)
    {
        // All four arguments are required; with fewer, indexing args throws.
        string port_name = args[0], batch_no = args[1], p_id = args[2], ver = args[3];
        Sqlite_Operate sqlite = new Sqlite_Operate();
        sqlite.Check_database();
        // Twenty quoted values ending in a comma, so appending the result gives the 21 values that
        // Save_data takes, laid out as in the tests.
        string values = "'" + batch_no + "','" + p_id + "','12.5','3.3','OK','1000','OK','OK','OK','OK','OK','OK','OK','OK','OK','OK','OK','OK','OK','8',";
        Console.WriteLine("保存记录: " + sqlite.Save_data(values + "'PASS'") + ", " + sqlite.Save_data(values + "'FAIL'"));
        DataTable table = sqlite.Common_sql("SELECT * FROM bp_pcba_test_data");
        foreach (DataRow row in table.Rows)
            Console.WriteLine("本地记录: " + string.Join(",", row.ItemArray));

        UIDataGridView grid = new UIDataGridView();
        grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "cb_check" });
        // Skips the table's first column, so the grid holds the check-box column and then every
        // other table column.
        foreach (DataColumn column in table.Columns.Cast<DataColumn>().Skip(1))
            grid.Columns.Add(column.ColumnName, column.ColumnName);
        foreach (DataRow row in table.Rows)
            grid.Rows.Add(new object[] { true }.Concat(row.ItemArray.Skip(1)).ToArray());
        // With false only ticked grid rows are exported, hence every row is ticked above; the
        // export waits on a save dialog.
        new Common_Func().DataGridViewToExcel(false, grid, table);
        Console.WriteLine("导出完成");

        Console.WriteLine("上传云端: " + sqlite.Save_Data_To_Cloud(batch_no, p_id, "BP", "PASS", ""));
        // Rows[0] throws if the cloud table has no rows.
        DataRow cloud = new Mysql_Function().Common_sql("SELECT * FROM bp_pcba_test_data ORDER BY id DESC LIMIT 1").Rows[0];
        Console.WriteLine("云端记录: " + string.Join(",", cloud.ItemArray));
        // Shows a message, and so waits, only when the newest recorded version differs from ver.
        sqlite.SoftWare_Update("BP_PCBA_TEST", ver, null);
        Console.WriteLine("检查更新完成");

        Uart_Data_Deal uart = new Uart_Data_Deal();
        UIComboBox ports = new UIComboBox();
        ports.Items.Add(port_name);
        ports.SelectedIndex = 0;
        UIButton button = new UIButton();
        SerialPort port = new SerialPort();
        // open_port toggles: this call opens the selected port, and the later identical call
        // closes it.
        uart.open_port(ports, button, port, 115200);
        Console.WriteLine("串口: " + port.IsOpen + " " + button.Text);
        byte[] frame = uart.Cmd_Create((byte)Uart_Data_Deal.PcbaCmd.CMD_TEST_START, new byte[] { 0x01, 0x02 });
        uart.Com_Send_Hex(port, frame);
        Console.WriteLine("发送: " + BitConverter.ToString(frame));
        uart.open_port(ports, button, port, 115200);
        Console.WriteLine("串口: " + port.IsOpen + " " + button.Text);
    }
}
