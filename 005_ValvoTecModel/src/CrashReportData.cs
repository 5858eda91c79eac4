/*
 * Carries the fields of a crash report in the JSON shape given by the Newtonsoft property names,
 * keeping the machine id as raw bytes and exposing it as Base64 text.
 */
using Newtonsoft.Json;
using System;

namespace ValvoTec.Model
{
    public class CrashReportData
    {
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "error_message")]
        public string ErrorMessage { get; set; }

        [JsonProperty(PropertyName = "exception_type")]
        public string ExceptionType { get; set; }

        [JsonProperty(PropertyName = "call_stack")]
        public string CallStack { get; set; }

        [JsonProperty(PropertyName = "crash_type")]
        public int CrashType { get; set; }

        /// <summary>
        /// Left out of JSON; these bytes reach the output only through client_id.
        /// </summary>
        [JsonIgnore]
        public byte[] MachineIDbytes { get; set; }

        /// <summary>
        /// Computed from MachineIDbytes on every read and has no setter, so JSON serialization
        /// writes it but deserialization cannot fill it. Convert.ToBase64String throws
        /// ArgumentNullException when the bytes are null, so set MachineIDbytes before serializing.
        /// </summary>
        [JsonProperty(PropertyName = "client_id")]
        public string MachineID { get { return Convert.ToBase64String(MachineIDbytes); } }

        [JsonProperty(PropertyName = "installation_id")]
        public string InstallationId { get; set; }

        [JsonProperty(PropertyName = "sn_version")]
        public string SIMVersion { get; set; }

        public CrashReportData()
        {
        }

        /// <summary>
        /// MachineIDbytes is assigned rather than copied, so both objects share one array, and
        /// changing a byte in one shows in the other.
        /// </summary>
        public CrashReportData(CrashReportData original)
        {
            this.Type = original.Type;
            this.ErrorMessage = original.ErrorMessage;
            this.ExceptionType = original.ExceptionType;
            this.CallStack = original.CallStack;
            this.CrashType = original.CrashType;
            this.InstallationId = original.InstallationId;
            this.SIMVersion = original.SIMVersion;
            this.MachineIDbytes = original.MachineIDbytes;
        }

    }
}
