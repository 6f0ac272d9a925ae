// Stand-in for Sunny.UI (NuGet serves no version): each control is the Windows Forms control it stands for.
namespace Sunny.UI
{
    public class UIComboBox : System.Windows.Forms.ComboBox { }

    public class UIButton : System.Windows.Forms.Button { }

    public class UIDataGridView : System.Windows.Forms.DataGridView { }
}
