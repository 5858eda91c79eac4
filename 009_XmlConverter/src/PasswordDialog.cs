/*
 * Lets the user choose which parsed devices to import and enter a password for each before
 * ImportForm saves them. Each device gets a DeviceInfo row bound to the grid, and rows share
 * indices with the devices list. Confirming copies the row passwords back into the devices, blanks
 * unticked ones, and closes with OK. Passwords containing whitespace or an asterisk are flagged by
 * cell error text in the grid and by the handlers on the copy-to-all box.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ValvoTec.Model.Devices;

namespace XmlConverter {
    public partial class PasswordDialog : Form {
        /// <summary>
        /// Rows are kept in the same order as devices, and confirmButton_Click copies by index.
        /// This holds because BindingList does not support sorting, so the rows keep list order.
        /// </summary>
        public List<DeviceInfo> deviceInfoList { get; set; }
        public List<Device> devices { get; set; }
        /// <summary>
        /// Matches any whitespace character or a literal asterisk, since * inside brackets is
        /// literal.
        /// </summary>
        string _pattern = "[\\s*]";
        /// <summary>
        /// Set by KeyDown on each key so that the KeyPress that follows can swallow a typed space.
        /// </summary>
        private bool _spaceEntered;

        public PasswordDialog(List<Device> devices) {
            InitializeComponent();

            dataGridView.Left = (this.ClientSize.Width - dataGridView.Width) / 2;

            deviceInfoList = new List<DeviceInfo>();
            this.devices = devices;
            foreach (var device in devices) {
                deviceInfoList.Add(new DeviceInfo {
                    WillImport = true,
                    Name = device.Name,
                    Address = device.Address,
                    Port = device.Port,
                    SerialNumber = device.SerialNumber,
                    UserName = device.UserName,
                    Password = ""
                });
            }

            // The BindingList wraps deviceInfoList, so grid edits land in the same DeviceInfo
            // objects that the confirm and copy handlers read.
            var source = new BindingList<DeviceInfo>(deviceInfoList);
            dataGridView.DataSource = source;

            // Columns follow the DeviceInfo property order: 0 is the import tick box and 6 is the
            // password, and these are the only editable columns.
            dataGridView.Columns[1].ReadOnly = true;
            dataGridView.Columns[2].ReadOnly = true;
            dataGridView.Columns[3].ReadOnly = true;
            dataGridView.Columns[4].ReadOnly = true;
            dataGridView.Columns[5].ReadOnly = true;

            dataGridView.Columns[0].HeaderText = "";
            dataGridView.Columns[1].HeaderText = "Nome";
            dataGridView.Columns[2].HeaderText = "Endereço";
            dataGridView.Columns[3].HeaderText = "Porta";
            dataGridView.Columns[4].HeaderText = "Número Serial";
            dataGridView.Columns[5].HeaderText = "Usuário";
            dataGridView.Columns[6].HeaderText = "Senha";
            
            dataGridView.CellFormatting += DataGridView1_CellFormatting;
            dataGridView.EditingControlShowing += DataGridView1_EditingControlShowing;

            defaultPasswordBox.Text = "";
        }

        /// <summary>
        /// Without this, the editor would start from the masked text; instead it gets the real
        /// password and hides its characters.
        /// </summary>
        private void DataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e) {
            if (dataGridView.CurrentCell.ColumnIndex == 6) {
                if (e.Control is TextBox tb) {
                    tb.Text = deviceInfoList[dataGridView.CurrentCell.RowIndex].Password;
                    tb.UseSystemPasswordChar = true;
                }
            }
        }

        /// <summary>
        /// Shows the password as asterisks of the same length, so "abc" appears as "***"; the
        /// stored value does not change.
        /// </summary>
        private void DataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
            if (e.ColumnIndex == 6 && e.Value != null) {
                e.Value = new string('*', e.Value.ToString().Length);
            }
        }

        /// <summary>
        /// Any row with error text on its password cell stops the confirm before the overwrite
        /// prompt.
        /// </summary>
        private void confirmButton_Click(object sender, EventArgs e) {
            bool hasErrors = false;
            foreach (DataGridViewRow dataGridRow in dataGridView.Rows) {
                if (!string.IsNullOrEmpty(dataGridRow.Cells[6].ErrorText.ToString())) {
                    hasErrors = true;
                }
            }
            if (hasErrors) {
                MessageBox.Show("Alguma de suas senhas ainda apresenta erro. Não são permitidis espaços em senhas.", "Senha inválida", MessageBoxButtons.OK);
                return;
            }

            if (MessageBox.Show("Após importação no Callazo SIM Next, dados salvos no sistema poderão ser sobrescritos. Deseja continuar?", "Confirmação", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                // Unticked rows get an empty password, which GetPasswords then drops; blank
                // passwords are stored as empty too.
                for (int i = 0; i < deviceInfoList.Count; i++) {
                    if (deviceInfoList[i].WillImport) {
                        if (string.IsNullOrWhiteSpace(deviceInfoList[i].Password)) {
                            deviceInfoList[i].Password = "";
                        }
                        devices[i].Password = deviceInfoList[i].Password;
                    } else {
                        devices[i].Password = "";
                    }
                }
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void copyToAllButton_Click(object sender, EventArgs e) {
            var defaultPassword = defaultPasswordBox.Text;
            // A blank or invalid box clears every password instead of copying.
            if (!string.IsNullOrWhiteSpace(defaultPassword) && !HasWhitespaces(defaultPasswordBox.Text)) {
                deviceInfoList.ForEach(d => {
                    d.Password = defaultPassword;
                });
                dataGridView.Refresh();
            } else {
                deviceInfoList.ForEach(d => {
                    d.Password = "";
                });
                dataGridView.Refresh();
            }
            //Resetar as mensagens de erro de senha ao copiar para a lista de senhas
            foreach (DataGridViewRow dataGridRow in dataGridView.Rows) {
                dataGridRow.Cells[6].ErrorText = string.Empty;
            }
        }

        private void defaultPasswordBox_KeyDown(object sender, KeyEventArgs e) {
            _spaceEntered = false;
            if (e.KeyCode == Keys.Space) {
                _spaceEntered = true;
            }
        }

        private void defaultPasswordBox_KeyPress(object sender, KeyPressEventArgs e) {
            if (_spaceEntered) {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Catches spaces that bypass the key handlers, such as pasted text, and also asterisks;
        /// only the warning label changes.
        /// </summary>
        private void defaultPasswordBox_Validating(object sender, CancelEventArgs e) {
            if (HasWhitespaces(defaultPasswordBox.Text)) {
                defaultPasswordLabel.Visible = true;
            } else {
                defaultPasswordLabel.Visible = false;
            }
        }

        bool HasWhitespaces(string text) {
            return Regex.Match(text, _pattern).Success;
        }

        /// <summary>
        /// Checks the password cell's value when the cell is left; the error text set here is what
        /// confirmButton_Click checks.
        /// </summary>
        private void dataGridView_CellValidated(object sender, DataGridViewCellEventArgs e) {
            if (e.ColumnIndex == 6) {
                if (HasWhitespaces(dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value?.ToString() ?? "")) {
                    dataGridView.CurrentCell.ErrorText = "Caractere inválido. Insira outra senha.";
                } else {
                    dataGridView.CurrentCell.ErrorText = string.Empty;
                }
            }
        }

        /// <summary>
        /// Row model for the grid; the order of its properties fixes the column indices used above.
        /// </summary>
        public class DeviceInfo {
            public bool WillImport { get; set; }
            public string Name { get; set; }
            public string Address { get; set; }
            public int Port { get; set; }
            public string SerialNumber { get; set; }
            public string UserName { get; set; }
            public string Password { get; set; }
        }
    }
}
