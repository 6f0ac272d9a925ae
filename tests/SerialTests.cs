/*
 * Checks Uart_Data_Deal's port handling and framing over the virtual cable: the tool end is opened
 * through open_port with the PC end as the only choice, and the test reads the board end directly.
 * Each test gets new port objects; Dispose closes both ends so the next test can reopen them.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using DAL;
using Sunny.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs on the virtual serial cable of stubs/serial: the tool's end is $CABLE_PC, the board's $CABLE_BOARD.
    /// </summary>
    public class SerialTests : IDisposable
    {
        Uart_Data_Deal uart = new Uart_Data_Deal();
        UIComboBox ports = new UIComboBox();
        UIButton button = new UIButton();
        SerialPort port = new SerialPort();
        /// <summary>
        /// Reads give up after 2 seconds, so a short delivery fails with a timeout instead of
        /// hanging.
        /// </summary>
        SerialPort board = new SerialPort(Environment.GetEnvironmentVariable("CABLE_BOARD")) { ReadTimeout = 2000 };

        public SerialTests()
        {
            // Nothing is selected yet; tests that need the port set SelectedIndex first.
            ports.Items.Add(Environment.GetEnvironmentVariable("CABLE_PC"));
            board.Open();
        }

        public void Dispose()
        {
            port.Close();
            board.Close();
        }

        byte[] Received(int count)
        {
            var bytes = new byte[count];
            // Read may return fewer bytes than asked, so it loops until count have arrived.
            for (int n = 0; n < count; )
                n += board.Read(bytes, n, count - n);
            // Waits briefly, then requires that no extra byte follows.
            Thread.Sleep(200);
            Assert.Equal(0, board.BytesToRead);
            return bytes;
        }

        [Fact]
        public void open_port_opens_the_chosen_port_and_closes_it_again()
        {
            ports.SelectedIndex = 0;
            uart.open_port(ports, button, port, 115200);
            Assert.True(port.IsOpen);
            Assert.Equal(115200, port.BaudRate);
            Assert.Equal("关闭", button.Text);
            uart.open_port(ports, button, port, 115200);
            Assert.False(port.IsOpen);
            Assert.Equal("打开", button.Text);
        }

        [Fact]
        public void open_port_asks_for_a_port_when_none_is_chosen_and_reports_one_that_cannot_open()
        {
            var user = Desktop.Confirm("OK");   // 请选择串口
            // Nothing is selected, so open_port only prompts and opens nothing.
            uart.open_port(ports, button, port, 115200);
            Assert.True(user.Result);
            Assert.False(port.IsOpen);
            // Items.Add returns the new index, selecting a path that does not exist.
            ports.SelectedIndex = ports.Items.Add("/tmp/bp_cable/absent");
            user = Desktop.Confirm("OK");   // the error's message
            uart.open_port(ports, button, port, 115200);
            Assert.True(user.Result);
            Assert.False(port.IsOpen);
        }

        [Fact]
        public void Cmd_Create_frames_a_command_with_its_data_and_crc()
        {
            // Expected: header 0xAA 0x55, then 0x04, the command byte 0x12, the three data bytes,
            // and the crc 0xCE last.
            Assert.Equal(new byte[] { 0xAA, 0x55, 0x04, 0x12, 0x01, 0x02, 0x03, 0xCE },
                uart.Cmd_Create((byte)Uart_Data_Deal.PcbaCmd.CMD_TEST_START, new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void Com_Send_Hex_and_Com_Send_Str_arrive_whole_and_in_order()
        {
            ports.SelectedIndex = 0;
            uart.open_port(ports, button, port, 9600);
            byte[] frame = uart.Cmd_Create((byte)Uart_Data_Deal.PcbaCmd.CMD_PCBA_READY, new byte[0]);
            byte[] long_data = Enumerable.Range(0, 500).Select(i => (byte)i).ToArray();
            uart.Com_Send_Hex(port, frame);
            uart.Com_Send_Hex(port, long_data);
            uart.Com_Send_Str(port, "测试OK");
            byte[] text = Encoding.UTF8.GetBytes("测试OK");
            // Bytes must arrive whole and in call order, the string as UTF-8.
            Assert.Equal(frame.Concat(long_data).Concat(text), Received(frame.Length + long_data.Length + text.Length));
        }

        [Fact]
        public void nothing_is_sent_while_the_port_is_closed()
        {
            // The port was never opened: both sends must do nothing and not throw.
            uart.Com_Send_Hex(port, new byte[] { 0xAA, 0x55 });
            uart.Com_Send_Str(port, "OK");
            Assert.Empty(Received(0));
        }
    }
}
