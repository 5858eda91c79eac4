/*
 * Imports devices from an XML file into the database when the form's one button is clicked. The
 * handler picks a file from the default install folder, a chosen folder or a file dialog, and
 * loads it, retrying with a re-encoded temporary copy if the first load fails. The document then
 * passes through GetDevices, GetPasswords and ExportDevices in that order. A null from the first
 * two stops the chain with a message, and any exception becomes a save-error warning.
 * ExportDevices fills listExisted, which the handler reads afterwards to name the devices it
 * skipped.
 */
using ValvoTec.Model.Devices;
using ValvoTec.Persistence;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Data.Entity;

namespace XmlConverter {
    public partial class ImportForm : Form {
        /// <summary>
        /// Maps the numeric type attribute by index: 0 is DVR, 1 is IPC and 2 is NVR.
        /// </summary>
        public ValvoTec.Model.Devices.DeviceType[] ValvoTecDeviceType = new ValvoTec.Model.Devices.DeviceType[]
        {
            ValvoTec.Model.Devices.DeviceType.DVR,
            ValvoTec.Model.Devices.DeviceType.IPC,
            ValvoTec.Model.Devices.DeviceType.NVR
        };

        /// <summary>
        /// Maps each source id to its parsed device. It is rebuilt on each click and filled by
        /// GetDevices so that group elements can find their devices.
        /// </summary>
        public Dictionary<long, Device> deviceIds;
        /// <summary>
        /// Holds imported devices whose stored match already has the same name; these are reported
        /// by name instead of being saved.
        /// </summary>
        List<Device> listExisted;

        public ImportForm() {
            InitializeComponent();

            importButton.Left = (this.ClientSize.Width - importButton.Width) / 2;
            importButton.Top = (this.ClientSize.Height - importButton.Height) / 2;

            listExisted = new List<Device>();
        }

        private void importButton_Click(object sender, EventArgs e) {
            List<Device> deviceList = new List<Device>();
            deviceIds = new Dictionary<long, Device>();

            // Stays empty unless a device file is found or picked; if it is still empty after the
            // prompts, the file dialog opens.
            string filePath = "";
            string pathToXml = Environment.ExpandEnvironmentVariables(@"%programfiles(x86)%\Callazo\SIM Plus\SIM Plus\");

            if (MessageBox.Show("Deseja importar os dispositivos atuais do SIM Plus?", "Importar", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                // If the default folder exists but lacks the file, no message is shown and the
                // file dialog below takes over.
                if (Directory.Exists(pathToXml)) {
                    if (File.Exists(pathToXml + "device1.xml")) {
                        filePath = pathToXml + "device1.xml";
                    }
                } else {
                    if (MessageBox.Show("Não foi possivel encontrar o diretório padrão de instalação do SIM Plus. Deseja indicar a pasta de instalação?", "Importar", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                        FolderBrowserDialog dialog = new FolderBrowserDialog();
                        if (dialog.ShowDialog() == DialogResult.OK) {
                            if (File.Exists(dialog.SelectedPath + "/device1.xml")) {
                                filePath = dialog.SelectedPath + "/device1.xml";
                            } else {
                                MessageBox.Show("Não foi possivel encontrar o arquivo de dispositivos do SIM Plus. Por favor, selecione um arquivo para converter.", "Importar", MessageBoxButtons.OK);
                            }
                        } else {
                            MessageBox.Show("Por favor, selecione um arquivo para converter.", "Importar", MessageBoxButtons.OK);
                        }
                    } else {
                        MessageBox.Show("Por favor, selecione um arquivo para converter.", "Importar", MessageBoxButtons.OK);
                    }
                }
            } else {
                MessageBox.Show("Por favor, selecione um arquivo para converter.", "Importar", MessageBoxButtons.OK);
            }

            // If this dialog is cancelled too, the path is empty, both loads below throw, and the
            // user sees the save-error warning.
            if (string.IsNullOrWhiteSpace(filePath)) {
                if (openFileDialog1.ShowDialog() == DialogResult.OK) {
                    filePath = openFileDialog1.FileName;
                }
            }

            bool loaded = true;

            var doc = new XmlDocument();
            // With no resolver, external resources such as a referenced DTD are not fetched during
            // the load.
            doc.XmlResolver = null;
            try {
                doc.Load(filePath);
            } catch (Exception) {
                loaded = false;
            }

            // Second attempt: the raw bytes are read as the system default encoding, converted to
            // UTF-8, written to a fixed temp file and loaded from there.
            if (!loaded) {
                try {
                    string tempPath = Path.GetTempPath();
                    if (!string.IsNullOrWhiteSpace(tempPath)) {
                        FileStream fileStream = File.Open(filePath, FileMode.Open);

                        byte[] fileBytes = new byte[fileStream.Length];
                        fileStream.Read(fileBytes, 0, (int)fileStream.Length);

                        var FileContent = System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.UTF8, fileBytes);

                        fileStream.Close();
                        tempPath += "ValvoTecDeviceImportTemp.xml";

                        if (File.Exists(tempPath)) {
                            File.Delete(tempPath);
                            File.Create(tempPath).Close();
                            File.WriteAllText(tempPath, System.Text.Encoding.UTF8.GetString(FileContent));
                            doc.Load(tempPath);
                        } else {
                            File.Create(tempPath).Close();
                            File.WriteAllText(tempPath, System.Text.Encoding.UTF8.GetString(FileContent));
                            doc.Load(tempPath);
                        }
                        loaded = true;
                    } else {
                        loaded = false;
                        MessageBox.Show("Erro ao salvar dispositivos.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                } catch (Exception) {
                    loaded = false;
                    MessageBox.Show("Erro ao salvar dispositivos.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                } finally {
                    // The temp copy is deleted whether or not the reload worked; doc already holds
                    // the parsed content in memory.
                    string tempPath = Path.GetTempPath();
                    if (!string.IsNullOrWhiteSpace(tempPath)) {
                        tempPath += "ValvoTecDeviceImportTemp.xml";
                        if (File.Exists(tempPath)) {
                            File.Delete(tempPath);
                        }
                    }
                }
            }

            if (loaded) {
                try {
                    deviceList = GetDevices(doc);
                    if (deviceList != null) {
                        deviceList = GetPasswords(deviceList);
                        if (deviceList != null) {
                            // An empty list, where every device was dropped for lacking a
                            // password, still reaches this call, so nothing is saved but the
                            // success message appears.
                            ExportDevices(deviceList);
                            if (listExisted.Count > 0) {
                                string deviceMessage = "Arquivo foi importado com sucesso" + Environment.NewLine + "Os seguintes dispositivos já possuem os nomes cadastrados e não foram importados:" +
                                    Environment.NewLine;
                                foreach (Device device in listExisted) {
                                    deviceMessage += device.Name + Environment.NewLine;
                                }
                                MessageBox.Show(deviceMessage, "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            } else {
                                MessageBox.Show("Arquivo foi importado com sucesso", "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        } else {
                            ShowCanceledMessage();
                        }
                    } else {
                        ShowErrorMessage();
                    }
                } catch (Exception) {
                    MessageBox.Show("Erro ao salvar dispositivos.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

        }

        private void ShowErrorMessage() {
            MessageBox.Show("O arquivo .xml não é válido", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void ShowCanceledMessage() {
            MessageBox.Show("Conversão cancelada.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Matches each imported device to the first stored device for which IsSame is true. A
        /// match with the same name is skipped into listExisted. A match with another name takes
        /// the stored Id and DeviceGroup and has its values overwritten. With no match, the device
        /// is added under the context's DefaultGroup, so groups parsed from the XML are replaced in
        /// both saved cases. One SaveChanges after the loop writes every change together.
        /// </summary>
        private void ExportDevices(List<Device> devices) {

            using (var context = new DatabaseContext()) {
                var existing = context.Device.ToList();

                foreach (var device in devices) {
                    var oldDevice = existing.FirstOrDefault(d =>
                           d.IsSame(device)
                        );
                    if (oldDevice != null) {
                        if (oldDevice.Name == device.Name)
                            listExisted.Add(device);
                        else {
                            device.Id = oldDevice.Id;
                            device.DeviceGroup = oldDevice.DeviceGroup;
                            context.Entry(oldDevice).CurrentValues.SetValues(device);
                        }
                    } else {
                        // Clears the id taken from the XML, which only linked group entries in
                        // GetDevices.
                        device.Id = 0;
                        device.DeviceGroup = context.DefaultGroup;
                        context.AddOrAttach(device);
                    }
                }
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the chosen file name, or an empty string on cancel. For example, ("devices",
        /// ".xml", "XML") gives the filter "XML|*.xml".
        /// </summary>
        private string ShowSaveDialog(string defaultFileName, string defaultExtension, string defaultExtensionText) {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = defaultFileName;
            dialog.DefaultExt = defaultExtension;
            dialog.Filter = defaultExtensionText + "|*" + defaultExtension;

            if (dialog.ShowDialog() == DialogResult.OK) {
                return dialog.FileName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the child elements of the root's first child. Device elements are parsed and
        /// indexed in deviceIds, and group elements assign their group to the devices named by
        /// their children's device attributes. Returns null when no device is found, which the
        /// caller reports as an invalid file.
        /// </summary>
        private List<Device> GetDevices(XmlDocument doc) {
            var deviceList = new List<Device>();

            bool containsGroups = false;

            foreach (var child in doc.DocumentElement.FirstChild.ChildNodes) {
                if (child is XmlElement xmlElement) {
                    if (xmlElement.Name == "Device") {
                        var device = ParseXmlElementToDevice(xmlElement);
                        // A repeated id makes Add throw, which the click handler shows as a save
                        // error.
                        deviceIds.Add(device.Id, device);
                        deviceList.Add(device);
                    } else if (xmlElement.Name == "group") {
                        containsGroups = true;
                        var group = ParseXmlElementToGroup(xmlElement);
                        foreach (var item in xmlElement.ChildNodes) {
                            long id = Convert.ToInt64(((XmlElement)item).GetAttribute("device"));
                            // Only devices parsed before this group are in deviceIds, so a group
                            // that comes before its devices assigns nothing, and those devices get
                            // the default group below.
                            if (deviceIds.TryGetValue(id, out var device)) {
                                device.DeviceGroup = group;
                            }
                        }
                    }
                }
            }
            // Example: three devices and no group element share one new DefaultGroup with Id 1. If
            // a group covers one of them, the other two share it.
            if (!containsGroups) {
                var group = new DeviceGroup {
                    Id = 1,
                    Name = "DefaultGroup",
                    IsSelected = false
                };
                deviceList.ForEach(d => {
                    d.DeviceGroup = group;
                });
            } else if (deviceList.Any(d => d.DeviceGroup == null)) {
                var group = new DeviceGroup {
                    Id = 1,
                    Name = "DefaultGroup",
                    IsSelected = false
                };
                deviceList.Where(d => d.DeviceGroup == null).ToList().ForEach(d => {
                    d.DeviceGroup = group;
                });
            }

            if (deviceList.Count == 0) {
                return null;
            }
            return deviceList;
        }

        private DeviceGroup ParseXmlElementToGroup(XmlElement xmlElement) {
            return new DeviceGroup {
                Id = Convert.ToInt64(xmlElement.GetAttribute("id")),
                Name = xmlElement.GetAttribute("title"),

            };
        }

        /// <summary>
        /// GetAttribute returns an empty string for a missing attribute, so optional fields are
        /// checked for "" before conversion. A missing id makes Convert.ToInt64 throw.
        /// </summary>
        private Device ParseXmlElementToDevice(XmlElement xmlDevices) {

            var device = new Device();

            device.Password = "";

            device.Id = Convert.ToInt64(xmlDevices.GetAttribute("id"));

            device.Name = xmlDevices.GetAttribute("title");
            device.Address = xmlDevices.GetAttribute("ip");

            string port = xmlDevices.GetAttribute("port");
            // Port -1 with the one p2p server host checked here clears the address and uses the
            // remote p2p port. For example, port "-1" with p2pRemotePort "34567" gives Address ""
            // and Port 34567. With any other server, the ip stays and the port keeps its default.
            if (port != "") {
                if (Convert.ToInt32(port) != -1) {
                    device.Port = Convert.ToInt32(port);
                } else if (xmlDevices.GetAttribute("p2pServerIp") == "callazop2p.com.br") {
                    device.Address = "";
                    string p2pRemotePort = xmlDevices.GetAttribute("p2pRemotePort");
                    if (p2pRemotePort != "") {
                        device.Port = Convert.ToInt32(p2pRemotePort);
                    }
                }
            }

            string type = xmlDevices.GetAttribute("type");
            // Example: type "1" gives IPC, while type "5" leaves Type at its default.
            if (type != "" && Convert.ToInt32(type) < ValvoTecDeviceType.Length) {
                device.Type = ValvoTecDeviceType[Convert.ToInt32(type)];
            }

            device.UserName = xmlDevices.GetAttribute("user");

            // Any non-empty status, even "0", marks the device as connected.
            if (xmlDevices.GetAttribute("status") != "") {
                device.ConnectionStatus = ValvoTec.Model.Devices.DeviceConnectionStatus.Connected;
            }

            string VideoOutCount = xmlDevices.GetAttribute("VideoOutCount");
            if (VideoOutCount != "") {
                device.VideoOutputs = Convert.ToInt32(VideoOutCount);
            }
            if (xmlDevices.GetAttribute("AlarmOutCount") != "") {
                device.AlarmInputs = Convert.ToInt32(xmlDevices.GetAttribute("AlarmOutCount"));
            }

            device.SerialNumber = xmlDevices.GetAttribute("SerialNum").ToUpper();

            device.AutoLogin = xmlDevices.GetAttribute("AutoLogin") == "1" ? true : false;

            return device;
        }

        /// <summary>
        /// Cancelling the dialog returns null. After OK, every device holds the password from the
        /// dialog, empty for unticked rows, and only devices with a non-blank password are kept.
        /// Example: from three devices with one unticked and one left blank, one device is
        /// returned.
        /// </summary>
        private List<Device> GetPasswords(List<Device> deviceList) {
            var passwordDialog = new PasswordDialog(deviceList);
            if (passwordDialog.ShowDialog() != DialogResult.OK) {
                return null;
            }
            return passwordDialog.devices.Where(d => !string.IsNullOrWhiteSpace(d.Password)).ToList();
        }
    }
}
