/*
 * Declares a single operation that sends an exception as a crash report.
 */
using System;
using System.Net.Http;
using System.Windows;
using Newtonsoft.Json;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Persistence;
using ValvoTec.Model;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.Service
{
    public interface ICrashReportService
    {
        /// <summary>
        /// The string type and the CrashType are passed separately alongside the exception.
        /// </summary>
        void SendCrash(Exception ex, string type, CrashType crashType);
    }
}
