/*
 * Handles the serial-port side of the PCBA tester: it opens and closes a port chosen in a combo
 * box, sends raw bytes or text, and builds command frames. A frame from Cmd_Create is meant for
 * Com_Send_Hex, which writes it in pieces of at most 240 bytes. The enums give error, command and
 * test item codes, and the item index also keys a table of display names.
 */
using Model;

using Sunny.UI;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;


namespace DAL
{
    public class Uart_Data_Deal
    {
        Common_Func common_func = new Common_Func();
        public enum ERR_CODE
        {

            ERR_PC_RESP_TO = 50,
            ERR_ITEM_LIST_INIT = 51,
            ERR_PCBA_OFFLINE = 52,
            ERR_PCBA_ZERO_FREQ = 53,
            ERR_PCBA_LCD = 54,
            ERR_PCBA_SOUND = 55,
            ERR_PCBA_KEY = 56,
            ERR_PCBA_CMD_UNDEF = 57,
            ERR_PCBA_CMD = 58,
            ERR_PCBA_WRITE_ID = 59,
            ERR_PCBA_ZERO_FREQ_LOW = 60,
            ERR_PCBA_PUMP = 61,
            ERR_PCBA_VALVE = 62,
            ERR_PCBA_BL = 63,
            ERR_PCBA_DC = 64,
            ERR_PCBA_SLEEP_CUR = 65,
            ERR_PCBA_BAT= 66,
            ERR_PCBA_OVER_CURRENT = 67,
        };

        /// <summary>
        /// Command byte values, placed at offset 3 of a frame built by Cmd_Create.
        /// </summary>
        public enum PcbaCmd
        {
            CMD_TEST_DATA_CONFIG    = 0X00,
            CMD_GET_ID              = 0X01,

            CMD_PCBA_READY          = 0X10,
            CMD_PCBA_READY_RESPONSE = 0X11,
            CMD_TEST_START          = 0X12,
            CMD_TEST_END            = 0X13,
            CMD_TEST_ABORT          = 0X14,
            CMD_ALL_TEST_OVER       = 0X15,
            CMD_TEST_ERROR          = 0X16,
        };
        

        public enum Test_Item_Index
        {
            ITEM_CHK_VOL_LDOIN = 0,
            ITEM_CHK_KEY = 1,
            ITEM_CHK_ZERO_FREQ = 2,
            ITEM_CHK_LCD = 3,
            ITEM_CHK_VOICE = 4,
            ITEM_CHK_PUMP = 5,
            ITEM_CHK_VALVE = 6,
            ITEM_CHK_BK = 7,
            ITEM_CHK_DC = 8,
            ITEM_CHK_LOW_BAT = 9,
            ITEM_CHK_SLEEP_CUR = 10,
        };

        private static Dictionary<int, string> Test_Item_Name = new Dictionary<int, string>( ){
            {(int)Test_Item_Index.ITEM_CHK_VOL_LDOIN,"工作电压、电流测试"},
            {(int)Test_Item_Index.ITEM_CHK_KEY,"按键测试"},
            {(int)Test_Item_Index.ITEM_CHK_ZERO_FREQ,"零点频率测试"},
            {(int)Test_Item_Index.ITEM_CHK_LCD,"LCD显示测试"},
            {(int)Test_Item_Index.ITEM_CHK_VOICE,"语音测试"},
            {(int)Test_Item_Index.ITEM_CHK_VALVE,"电磁阀测试"},
            {(int)Test_Item_Index.ITEM_CHK_PUMP,"气泵测试"},
            {(int)Test_Item_Index.ITEM_CHK_BK,"背光测试"},
            {(int)Test_Item_Index.ITEM_CHK_DC,"DC测试"},
            {(int)Test_Item_Index.ITEM_CHK_SLEEP_CUR,"待机电流测试"},
            {(int)Test_Item_Index.ITEM_CHK_LOW_BAT,"低电压测试"},
        };

        /// <summary>
        /// Throws KeyNotFoundException for any index outside 0 to 10, since only those keys are in
        /// the table.
        /// </summary>
        public string Get_Test_Item_Name( int idx)
        {
            return Test_Item_Name[idx];
        }

        /// <summary>
        /// Toggles the port. An open port is closed and the button then reads 打开. A closed port
        /// gets the chosen name, the given baud rate, no parity, one stop bit and RTS on, and is
        /// then opened, with the button reading 关闭. Any failure is only shown in a message box.
        /// </summary>
        public void open_port(UIComboBox cpt,UIButton bt,SerialPort spt,int baud)
        {
            if (cpt.SelectedIndex == -1)
            {
                MessageBox.Show("请选择串口");
                return;
            }
            try
            {

                if (cpt.SelectedItem.ToString() != "")
                {
                    if (spt.IsOpen)
                    {
                        spt.Close();
                        bt.Text = "打开";
                    }
                    else
                    {
                        spt.PortName = cpt.SelectedItem.ToString();
                        spt.BaudRate = baud;
                        spt.Parity = Parity.None;
                        spt.StopBits = StopBits.One;
                        spt.Encoding = System.Text.Encoding.UTF8;
                        spt.RtsEnable = true;
                        spt.Open();    //第一种方式
                        bt.Text = "关闭";
                    }
                }
                else
                {
                    MessageBox.Show("请选择串口");
                    return;
                }

            }

            catch (Exception e)
            {
                MessageBox.Show(string.Format("{0} First exception.", e.Message));
            }
        }

        /// <summary>
        /// Largest number of bytes handed to a single Write call in Com_Send_Hex.
        /// </summary>
        int com_send_cnt = 240;
        public byte[] cmd_tx_start_flag = { 0XAA, 0X55 };
        public byte[] cmd_rx_start_flag = { 0XAA, 0X55 };
        
        public void Com_Send_Hex(SerialPort sert,byte[] send_hex)
        {
            if (sert.IsOpen)
            {
                // With 500 bytes there are two full writes at offsets 0 and 240, then the
                // remaining 20 bytes from offset 480. With exactly 480 bytes the remainder is zero
                // and no third write happens. Nothing is sent when the port is closed.
                if ((send_hex.Length) > com_send_cnt)
                {

                    for (int i = 0; i < (send_hex.Length / com_send_cnt); i++)
                    {
                        sert.Write(send_hex, com_send_cnt * i, com_send_cnt);//发送的数据需要先转成字节数组才能发送；
                    }
                    if ((send_hex.Length % com_send_cnt) != 0)
                    {
                        sert.Write(send_hex, com_send_cnt * (send_hex.Length / com_send_cnt), send_hex.Length - com_send_cnt * (send_hex.Length / com_send_cnt));//发送的数据需要先转成字节数组才能发送；
                    }
                }
                else
                {
                   
                    sert.Write(send_hex, 0, send_hex.Length);//发送的数据需要先转成字节数组才能发送；
                }
            }
        }

        public void Com_Send_Str(SerialPort sert, string send_str)
        {
            // The string is converted with the port's Encoding, which open_port sets to UTF-8;
            // nothing is sent when the port is closed.
            if (sert.IsOpen)
                sert.Write(send_str);
        }

        /// <summary>
        /// The frame holds the two start bytes, a length byte counting the command byte plus the
        /// data, the command, the data, and a CRC8 over every byte before it. With two data bytes
        /// the frame is 7 bytes long, byte 2 is 3, and the CRC at byte 6 covers bytes 0 to 5. The
        /// length is cast to a byte, so data longer than 254 bytes makes it wrap.
        /// </summary>
        public byte[] Cmd_Create(byte _cmd,byte [] data)
        {
            byte[] tmp = new byte[(data.Length) + 5];
            tmp[0] =( cmd_tx_start_flag[0]);
            tmp[1] =( cmd_tx_start_flag[1]);
            tmp[2] = (byte)(data.Length+1);
            tmp[3] = _cmd;
            data.CopyTo(tmp, 4);
            tmp[tmp.Length-1]=  common_func.CRC8(tmp, tmp.Length - 1);
            return tmp;
        }


        public void Test_Config(byte[] data)
        {
        }
    }
}
