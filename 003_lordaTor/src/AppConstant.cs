/*
 * Holds the application's tuning values, read once when the class is first used. The static
 * constructor reads the decode and backup frame rates and the edge width from the app config, then
 * scans WebSite.ini in the startup folder for three link settings. Callers only read these values
 * through static properties. GetFrameInterval turns the decode rate into a per-frame wait in
 * milliseconds.
 */
using System;
using System.IO;
using System.Configuration;

using Melralin.BlackBox;

namespace lordaTor
{
    public class AppConstant
    {
        #region Application Constant Parameter Definition

        /// <summary>
        /// Milliseconds set aside for processing each frame; also passed as the fallback rate when
        /// a config rate is parsed.
        /// </summary>
        public  const  int  FrameProcessTime = 10;
        static private int  iMaxDecodeFramePerSecond;
        static private int  iMaxBackupFramePerSecond;
        static private int  iFixWidthEdge;
        static private string FILE_NAME = System.Windows.Forms.Application.StartupPath + @"\WebSite.ini";
        static private string ShowLinkVisible = "";
        static private string ShowLinkTooltip = "";
        static private string ShowLinkWebSite = "";
        static  AppConstant() 
        {
            //* initial parameters
            iMaxDecodeFramePerSecond
                = Util.ParseInt32(
                      ConfigurationSettings.AppSettings["MaxDecodeFramePerSecond"],
                      FrameProcessTime);

            iMaxBackupFramePerSecond
                = Util.ParseInt32(
                      ConfigurationSettings.AppSettings["MaxBackupFramePerSecond"],
                      FrameProcessTime);

            // The backup rate is capped at the decode rate, so backup never asks for more frames
            // than are decoded.
            if (iMaxBackupFramePerSecond > iMaxDecodeFramePerSecond)
            {
                iMaxBackupFramePerSecond = iMaxDecodeFramePerSecond;
            }
            
            iFixWidthEdge 
                = Util.ParseInt32(
                      ConfigurationSettings.AppSettings["FixWidthEdge"],
                      8);
            // If WebSite.ini is missing, all three link strings stay empty.
            if (File.Exists(FILE_NAME))
            {
                 
                StreamReader objReader = File.OpenText(FILE_NAME);
                string sLine;
                while ((sLine = objReader.ReadLine()) != null)
                {
                    // Only the text between the first and second '=' is kept as the value, so a
                    // value that itself contains '=' is cut short. Keys must match exactly, and a
                    // later line with the same key overwrites an earlier one.
                    string[] sValue = sLine.Split('=', '\n');
                    if (sValue.Length >= 2)
                    {
                        if (sValue[0] == "ShowLinkVisible")
                        {
                            ShowLinkVisible = sValue[1];
                        }
                        else if (sValue[0] == "ShowLinkTooltip")
                        {
                            ShowLinkTooltip = sValue[1];
                        }
                        else if (sValue[0] == "ShowLinkWebSite")
                        {
                            ShowLinkWebSite = sValue[1];
                        }

                    }
                }
                objReader.Close();
            }
        }

        /// <summary>
        /// The private constructor stops instances from being made, since every member is static.
        /// </summary>
        private AppConstant() { }
        

        #endregion

        public static int FixWidthEdge
        {
            get { return iFixWidthEdge; }
        }

        public static int MaxDecodeFramePerSecond
        {
            get { return iMaxDecodeFramePerSecond; }
        }

        public static int MaxBackupFramePerSecond
        {
            get { return iMaxBackupFramePerSecond; }
        }

        public static int GetFrameInterval()
        {
            int FrameInterval = 0;

            // Integer division, for example 25 fps gives 1000/25 - 10 = 30 ms, and 30 fps gives 33
            // - 10 = 23 ms. A configured rate of 0 throws DivideByZeroException here.
            FrameInterval = (1000/MaxDecodeFramePerSecond) - FrameProcessTime;
            // Rates above 100 fps make the result negative, for example 200 fps gives 5 - 10 = -5,
            // so it is clamped to 0.
            if (FrameInterval < 0)
            {
                FrameInterval = 0;
            }

            return FrameInterval;
        }

        public static string GetShowLinkVisible
        {
            get { return ShowLinkVisible; }
        }
        public static string GetShowLinkTooltip
        {
            get { return ShowLinkTooltip; }
        }
        public static string GetShowLinkWebSite
        {
            get { return ShowLinkWebSite; }
        }
    }
}
