using System.Windows;

namespace PirnterUtility
{
    /// <summary>
    /// 寫入 Wi-Fi 設定後的提示: 印表機重新啟動 Wi-Fi, 按鈕稍後恢復
    /// </summary>
    public partial class AlernDialog : Window
    {
        public AlernDialog()
        {
            InitializeComponent();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
