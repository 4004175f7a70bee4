using System;
using System.Windows.Forms;

namespace SmartReply2010_shared {
    // The identity dialog that the Options page opens for Add and Edit.
    public partial class Form1 : Form {
        /// <summary>
        /// The text boxes and combo are public so the property page can fill them before ShowDialog
        /// and read them afterwards.
        /// </summary>
        public Form1() {
            InitializeComponent();
        }
    }
}
