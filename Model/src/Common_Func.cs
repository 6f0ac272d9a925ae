/*
 * Bundles helper routines: a bitwise CRC-8 over a byte prefix, single-bit extraction, a
 * time-stamped ID builder, and a WinForms export that writes grid or DataTable rows to a CSV file
 * the user picks. The methods share no state and can be called in any order.
 */
using System;
using System.Text;

namespace Model 
{
    public class Common_Func
    {
        /// <summary>
        /// CRC校验
        /// </summary>
        /// <param name="bdata"></param>
        /// <param name="datalen"></param>
        /// <returns></returns>
        public byte CRC8(byte[] bdata, int datalen)
        {
            // Starts at 0 with no final XOR. Each byte is XORed into the low bits and shifted out
            // LSB first, so 0x8C is the polynomial in its reflected form. datalen must not exceed
            // bdata.Length or indexing throws, and a datalen of 0 returns 0.
            int crc = 0;
            for (int j = 0; j < datalen; j++)
            {
                crc ^= bdata[j];
                for (int i = 0; i < 8; ++i)
                {
                    if ((crc & 1) == 1)
                        crc = (crc >> 1) ^ 0x8C;
                    else
                        crc >>= 1;
                }
            }
            return (byte)crc;
        }

        /// <summary>
        /// 返回一个数中某个比特位
        /// </summary>
        /// <param name="data"></param>
        /// <param name="bit"></param>
        /// <returns>Pass true fall false </returns>
        public bool ValueByBit(byte data, int bit)
        {
            // An out-of-range bit index returns false instead of throwing, so false does not prove
            // the bit is clear.
            if (bit > 7 || bit < 0)
            {
                return false;
            }

            // Shift binds tighter than &, so this is (data >> bit) & 1; for example, data 0x05
            // with bit 2 gives 1 and returns true.
            var value = data >> bit & 1;

            return value == 1;

        }

        /// <summary>
        /// 创建任务ID
        /// </summary>
        /// <param name="tool_id"></param>
        /// <returns></returns>
        public string Create_Id(string tool_id)
        {
            // Appends Unix seconds, so calls with the same tool_id within one second return equal
            // IDs.
            string id = tool_id + System.DateTimeOffset.Now.ToUnixTimeSeconds().ToString();
            return id;
        }

        /// <summary>
        /// 数据导出到csv表格
        /// </summary>
        /// <param name="uIDataGridView"></param>
        public void DataGridViewToExcel(bool all_flg,Sunny.UI.UIDataGridView uIDataGridView,System.Data.DataTable mytable_all)
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.FileName = "测试结果";
            sfd.Filter = "Csv files (*.csv)|*.csv";
            sfd.FilterIndex = 0;
            sfd.RestoreDirectory = true;
            sfd.CreatePrompt = true;
            sfd.Title = "保存为Excel文件";

            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.IO.Stream stream = sfd.OpenFile();
                // Code page 0 requests the platform default encoding rather than UTF-8.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(stream, System.Text.Encoding.GetEncoding(0));
                string str = "";
                try
                {
                    //写标题
                    for (int i = 1; i < uIDataGridView.ColumnCount; i++)
                    {
                        // Column 0 is skipped here and in both row loops, which keeps headers and
                        // values aligned. Every field, including the last, is followed by a comma.
                        str += uIDataGridView.Columns[i].HeaderText + ",";
                    }
                    sw.WriteLine(str);
                    //写内容
                    if(all_flg)
                    {
                        // With all_flg set, every DataTable row is written, but the headers still
                        // come from the grid, so the table's columns from index 1 onward should
                        // line up with the grid's.
                        for (int ii = 0; ii < mytable_all.Rows.Count; ii++)
                        {
                            string tempStr = "";
                            for (int jj = 1; jj < mytable_all.Columns.Count; jj++)
                            {
                                // Each value gets a tab before its comma.
                                tempStr += mytable_all.Rows[ii][jj].ToString()+"\t,";
                            }
                            sw.WriteLine(tempStr);
                        }
                    }
                    else
                    {
                        // The last grid row is not examined. Other rows are written only if their
                        // cb_check cell shows true, and that cell's formatted value must be a bool
                        // or the cast throws.
                        for (int ii = 0; ii < uIDataGridView.Rows.Count-1; ii++)
                        {

                            if ((bool)uIDataGridView.Rows[ii].Cells["cb_check"].EditedFormattedValue)
                            {
                                string tempStr = "";
                                for (int jj = 1; jj < uIDataGridView.Columns.Count; jj++)
                                {
                                    // A null cell value becomes an empty field.
                                    tempStr += uIDataGridView.Rows[ii].Cells[jj].Value?.ToString()+"\t,";
                                }
                                sw.WriteLine(tempStr);
                            }

                           
                        }
                    }
                    sw.Close();
                    stream.Close();
                    System.Windows.Forms.MessageBox.Show("保存成功");
                }
                catch (ArgumentNullException ex)
                {
                    // Only ArgumentNullException is caught and shown to the user; any other
                    // exception propagates to the caller.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }
    }

}
