/*
 * Adds NLog Logger extension methods that turn an exception into one error entry with extra
 * context. The plain variants prefix a caller-supplied start text and then list the messages down
 * the InnerException chain. The full-stack variants append the stack trace, source and target site
 * for every level. The device variants prepend a pipe-separated line identifying the device, and
 * for channels also its address and channel number. The generic device variants also dump every
 * instance field of a settings object through reflection.
 */
using NLog;
using System;
using System.Reflection;
using System.Linq;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.Utils
{
    public static class LoggerExtension
    {
        private const BindingFlags BindingFlags =  BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;

        /// <summary>
        /// Numbers each inner exception of the aggregate from 1 and follows each one's own
        /// InnerException chain: start, then 'Exception 1: ...', 'InnerException: ...', 'Exception
        /// 2: ...'. Unlike the other methods, it passes the built text first and the exception
        /// second to Error.
        /// </summary>
        public static void HandleAggregateException(this Logger logger, AggregateException exception, string start)
        {
            string innerExceptions = start;
            var count = 1;
            foreach (Exception e in exception.InnerExceptions)
            {
                innerExceptions += "\nException " + count.ToString() + ": " + e.Message;
                Exception inner = e.InnerException;
                while (inner != null)
                {
                    innerExceptions += "\nInnerException:" + inner.Message;
                    inner = inner.InnerException;
                }
                count++;
            }
            logger.Error(innerExceptions, exception);
        }

        /// <summary>
        /// Logs only messages, one line per level of the chain, with no stack traces.
        /// </summary>
        public static void HandleException(this Logger logger, Exception exception, string start)
        {
            string innerExceptions = start;
            innerExceptions += "\nException: " + exception.Message;
            Exception inner = exception.InnerException;
            while (inner != null)
            {
                innerExceptions += "\nInnerException: " + inner.Message;
                inner = inner.InnerException;
            }
            logger.Error(exception, innerExceptions);
        }

        public static void HandleExceptionFullStack(this Logger logger, Exception exception, string start = "")
        {
            string strException = start;
            strException += ExceptionToFullStackString(exception);
            logger.Error(exception, strException);
        }

        public static void HandleDeviceSettingsException(this Logger logger, Exception exception, Channel channel)
        {
            string strException = $"Device {channel.Device.Name}|{channel.Device.AddressPortOrSerialNumber}|{channel.Device.Model}|{channel.Device.ProductName}|Channel {channel.Number}|{channel.Name}|\n";
            strException += ExceptionToFullStackString(exception);
            logger.Error(exception, strException);
        }
        /// <summary>
        /// Device-level variant that leaves out the address and channel fields the Channel overload
        /// includes.
        /// </summary>
        public static void HandleDeviceSettingsException(this Logger logger, Exception exception, Device device)
        {
            string strException = $"Device {device.Name}|{device.Model}|{device.ProductName}|\n";
            strException += ExceptionToFullStackString(exception);
            logger.Error(exception, strException);
        }

        /// <summary>
        /// settings must be non-null, because SettingsToString calls GetType on it directly.
        /// </summary>
        public static void HandleDeviceSettingsException<T>(this Logger logger, Exception exception, Channel channel, T settings)
        {
            string strException = $"Device {channel.Device.Name}|{channel.Device.AddressPortOrSerialNumber}|{channel.Device.Model}|{channel.Device.ProductName}|Channel {channel.Number}|{channel.Name}|\n";
            strException += SettingsToString(settings);
            strException += ExceptionToFullStackString(exception);
            logger.Error(exception, strException);
        }

        public static void HandleDeviceSettingsException<T>(this Logger logger, Exception exception, Device device, T settings)
        {
            string strException = $"Device {device.Name}|{device.Model}|{device.ProductName}|\n";
            strException += SettingsToString(settings);
            strException += ExceptionToFullStackString(exception);
            logger.Error(exception, strException);
        }

        /// <summary>
        /// Writes the runtime type name, then one name:value line per public or non-public instance
        /// field, with null for null values. Properties are not read.
        /// </summary>
        private static string SettingsToString<T>(T settings)
        {
            return settings.GetType()?.ToString() + "\n" + string.Join("\n", settings.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Select(field => field.GetValue(settings) == null ? field.Name + ":null" : field.Name + ":" + field.GetValue(settings).ToString()).ToList());
        }

        /// <summary>
        /// The top level is written with the InnerException's own ToString embedded. The loop then
        /// appends each deeper level again with its stack trace, message, source and target site,
        /// so inner details appear in both places.
        /// </summary>
        private static string ExceptionToFullStackString(Exception exception)
        {
            string strException;
            strException = $"Full stack: {exception.StackTrace}\n{exception.InnerException}\n{exception.Data}\n{exception.Message}\n{exception.Source}\n{exception.TargetSite}";

            Exception inner = exception.InnerException;
            while (inner != null)
            {
                strException += "\nInnerException: " + $"Full stack: {inner.StackTrace}\n{inner.InnerException}\n{inner.Data}\n{inner.Message}\n{inner.Source}\n{inner.TargetSite}";
                inner = inner.InnerException;
            }

            return strException;
        }
    }
}
