/*
 * Converts SDK time and rectangle structs into .NET DateTime, Rectangle and RectangleProperties
 * values.
 */
using System;
using System.Drawing;
using NetSDKCS;
using ValvoTec.Model;

namespace ValvoTec.MelnonexSDK
{
    public static class MyExtensions
    {
        public static DateTime ToDateTime(this NET_TIME_EX UTC)
        {
            // The DateTime constructor throws if any field is out of range, for example a month of
            // zero.
            return new DateTime((int)UTC.dwYear, (int)UTC.dwMonth, (int)UTC.dwDay, (int)UTC.dwHour, (int)UTC.dwMinute, (int)UTC.dwSecond, (int)UTC.dwMillisecond);
        }

        /// <summary>
        /// Turns edges into a size: left 10 and right 110 give a width of 100.
        /// </summary>
        public static Rectangle ToRectangle(this NET_RECT netRect)
        {
            return new Rectangle(
                x: netRect.nLeft,
                y:netRect.nTop,
                width: netRect.nRight - netRect.nLeft,
                height: netRect.nBottom - netRect.nTop
                );
        }
        /// <summary>
        /// Built from ToRectangle, so Bottom minus Top gives back the height computed there.
        /// </summary>
        public static RectangleProperties ToRectangleProperties(this NET_RECT netRect)
        {
            Rectangle rect = netRect.ToRectangle();
            return new RectangleProperties()
            {
                StartPositionX = rect.Left,
                StartPositionY = rect.Top,
                Height = rect.Bottom - rect.Top,
                Width = rect.Right - rect.Left
            };
        }
    }
}
