/*
 * Runs the XML device importer form against a temporary folder, answering its modal dialogs from a
 * WinForms timer, then checks the last message shown and the devices saved in the test database.
 * Import points the program-files environment variable at a root that Folder lays out with the
 * nested subfolders, where the importer finds its XML file. Import then calls the button's click
 * handler by reflection. That call blocks while the dialogs run their own message loops, and those
 * loops are what let the timer's ticks fire on the UI thread. Every message text is recorded in
 * _messages in order, so tests can assert on the final one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ValvoTec.Model.Devices;
using Xunit;
using XmlConverter;

namespace ValvoTec.Tests
{
    /// <summary>
    /// Drives the importer as an operator would: its message boxes are answered from a script and
    /// the password dialog gets one password for every device. Needs an X display (Xvfb in CI).
    /// </summary>
    public class XmlConverterTests
    {
        private readonly List<string> _messages = new List<string>();

        private void Import(string xmlFolder, Func<string, DialogResult> answer, string password)
        {
            Environment.SetEnvironmentVariable("programfiles(x86)", xmlFolder);
            TestDatabase.NewContext().Dispose();
            var form = new ImportForm();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The list is copied because answering a dialog closes it and changes OpenForms
                // mid-loop.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    // A box whose DialogResult is still None has not been answered yet, so each
                    // box is recorded and answered only once. Setting DialogResult closes the
                    // modal box.
                    if (open.GetType().Name == "MessageBoxForm" && open.DialogResult == DialogResult.None)
                    {
                        string text = (string)open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open);
                        _messages.Add(text);
                        open.DialogResult = answer(text);
                    }
                    else if (open is PasswordDialog dialog && dialog.Tag == null)
                    {
                        // Tag marks the dialog as handled, so later ticks skip it while it is
                        // closing.
                        dialog.Tag = "answered";
                        if (password == null)
                        {
                            // A null password cancels the dialog. This produces the "Conversão
                            // cancelada." case.
                            dialog.DialogResult = DialogResult.Cancel;
                            continue;
                        }
                        Field<TextBox>(dialog, "defaultPasswordBox").Text = password;
                        // Queued so the buttons run after this tick returns, in order: the
                        // password is copied to every device before confirming.
                        dialog.BeginInvoke((Action)(() =>
                        {
                            Call(dialog, "copyToAllButton_Click");
                            Call(dialog, "confirmButton_Click");
                        }));
                    }
                }
            };
            timer.Start();
            Call(form, "importButton_Click");
            // Reached only after the import and all its dialogs have finished.
            timer.Stop();
        }

        private static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        private static void Call(object target, string name) =>
            target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { null, EventArgs.Empty });

        private static string Folder(string xml)
        {
            // A unique root per call. The root is returned, not the nested folder, because the
            // environment variable points at the root.
            string root = Path.Combine(Path.GetTempPath(), "valvotec-xml-" + Guid.NewGuid().ToString("N"));
            string folder = Path.Combine(root, "Callazo", "SIM Plus", "SIM Plus");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "device1.xml"), xml);
            return root;
        }

        [Fact]
        public void Import_ParsesAsksPasswordsAndSavesNewDevicesInTheDefaultGroup()
        {
            using (var context = TestDatabase.NewContext())
            {
                // A device named Recepcao already exists with serial OLD. The import names it in
                // its success message and leaves its serial unchanged.
                context.Device.Add(new Device { Name = "Recepcao", Address = "10.9.9.9", SerialNumber = "OLD", Password = "x", DeviceGroup = context.DefaultGroup });
                context.SaveChanges();
            }

            // Answers Yes to every message box and gives "segredo1" to every device.
            Import(Folder(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "device1.xml"))), text => DialogResult.Yes, "segredo1");

            Assert.StartsWith("Arquivo foi importado com sucesso", _messages.Last());
            Assert.Contains("Recepcao", _messages.Last());
            using (var context = TestDatabase.NewContext())
            {
                var devices = context.Device.Include("DeviceGroup").ToList();
                var portaria = devices.Single(d => d.Name == "Portaria");
                // Address, port, type and serial come from the XML, the group is the default one,
                // and the password is the one typed into the dialog.
                Assert.Equal(("10.0.0.21", 37777, DeviceType.DVR, "4M01AA", "DefaultGroup", "segredo1"),
                    (portaria.Address, portaria.Port, portaria.Type, portaria.SerialNumber, portaria.DeviceGroup.Name, portaria.Password));
                var p2p = devices.Single(d => d.Name == "Galpao P2P");
                Assert.Equal(("", 34567, DeviceType.NVR), (p2p.Address, p2p.Port, p2p.Type));
                // An unrecognized type leaves the Device default.
                Assert.Equal(new Device().Type, devices.Single(d => d.Name == "Tipo desconhecido").Type);
                Assert.Equal("OLD", devices.Single(d => d.Name == "Recepcao").SerialNumber);
            }
        }

        [Theory]
        [InlineData("<root><devices><group id=\"1\" title=\"Vazio\" /></devices></root>", "segredo1", "O arquivo .xml não é válido")]
        [InlineData("<root><devices>", "segredo1", "Erro ao salvar dispositivos.")]
        [InlineData("<root><devices><Device id=\"5\" title=\"Cancelado\" ip=\"10.0.0.30\" port=\"37777\" /></devices></root>", null, "Conversão cancelada.")]
        public void Import_EndsWithAMessage_WhenTheFileHasNoDevicesFailsToLoadOrTheDialogIsCancelled(string xml, string password, string message)
        {
            // Questions that start with "Deseja" get Yes. Every other box is acknowledged with OK.
            Import(Folder(xml), text => text.StartsWith("Deseja") ? DialogResult.Yes : DialogResult.OK, password);

            Assert.Equal(message, _messages.Last());
            using (var context = TestDatabase.NewContext())
                Assert.DoesNotContain(context.Device, d => d.Name == "Cancelado");
        }
    }
}
