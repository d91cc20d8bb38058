/*
 * Writes a plain-text diagnostic report to a file, in this order: machine basics, access rules of
 * drives, ping results for a list of hosts, per-adapter network details, and matching error
 * entries from the Windows Application event log. GrabAllInformation opens the report and passes
 * one StreamWriter to each collector in turn. Each collector writes its headers and catches its
 * own exceptions, writing the message into the report, so a failing section does not stop the
 * next. Inner per-item try blocks let a loop continue past one failing drive, rule, host, adapter
 * or event entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace SyreBex.Utils
{
    public class GrabInformationHandle
    {
        /// <summary>
        /// 获取诊断信息
        /// </summary>
        /// <param name="storagePath"></param>
        /// <param name="diskPath"></param>
        /// <param name="pingUrl"></param>
        public static void GrabAllInformation(string storagePath, string diskPath, string pingUrl)
        {
            // Create truncates an older report, so no stale bytes remain at the end. An exception
            // in this method before Close leaves the stream open.
            FileStream storageStream = new FileStream(storagePath, FileMode.Create, FileAccess.ReadWrite);
            // StreamWriter(Stream) writes UTF-8 without a byte order mark, so the Chinese labels
            // are stored as UTF-8.
            StreamWriter storageStreamWriter = new StreamWriter(storageStream);

            // The order of these calls is the order of the sections in the report.
            GrabComputeDriveInformation(storageStreamWriter);

            GrabDiskPremessionInformation(storageStreamWriter, diskPath);

            GrabPingTestInformation(storageStreamWriter, pingUrl);

            GrabNetWorkInformation(storageStreamWriter);

            GrabErrorEventLog(storageStreamWriter);

            storageStreamWriter.Flush();
            storageStreamWriter.Close();
            storageStream.Close();
        }

        /// <summary>
        /// 收集计算机基本信息
        /// </summary>
        /// <param name="computeInfoStreamWriter"></param>
        private static void GrabComputeDriveInformation(StreamWriter computeInfoStreamWriter)
        {
            try
            {
                Microsoft.VisualBasic.Devices.ComputerInfo cinfo = new Microsoft.VisualBasic.Devices.ComputerInfo();
                computeInfoStreamWriter.WriteLine("---------------------计算机基本信息---------------------");
                computeInfoStreamWriter.WriteLine("计算机名: " + Environment.MachineName);
                // Reports whether the operating system is 64-bit, not whether this process is.
                computeInfoStreamWriter.WriteLine("操作系统位数: " + (Environment.Is64BitOperatingSystem == true ? "64bit." : "32bit."));
                // ComputerInfo comes from the Microsoft.VisualBasic assembly. If any call here
                // throws, the lines written before it remain and the message follows.
                computeInfoStreamWriter.WriteLine("操作系统版本: " + cinfo.OSFullName);
            }
            catch (Exception ex)
            {
                computeInfoStreamWriter.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 收集磁盘权限信息
        /// </summary>
        private static void GrabDiskPremessionInformation(StreamWriter computeInfoStreamWriter, string diskName)
        {
            try
            {
                // An empty diskName lists every logical drive.
                string[] drives = string.IsNullOrEmpty(diskName) ? Directory.GetLogicalDrives() : new[] { diskName };
                computeInfoStreamWriter.WriteLine("---------------------磁盘权限信息---------------------");
                foreach (string drive in drives)
                {
                    try
                    {
                        // The drive name is written first, so a drive whose access rules cannot be
                        // read still appears, followed by the error message.
                        computeInfoStreamWriter.WriteLine(drive);
                        System.IO.FileInfo info = new System.IO.FileInfo(drive);
                        System.Security.AccessControl.FileSecurity fileSecurity = info.GetAccessControl();
                        // Includes both explicit and inherited rules, with identities as SIDs that
                        // are translated one by one below.
                        foreach (FileSystemAccessRule fileSystemAccessRule in fileSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier)))
                        {
                            try
                            {
                                // A SID that cannot be mapped to an account name throws before
                                // anything is written for that rule, leaving just the message
                                // line. The columns are padded to 45 and 30 characters, so a
                                // 20-character account name is followed by 25 spaces.
                                computeInfoStreamWriter.Write(fileSystemAccessRule.IdentityReference.Translate(typeof(NTAccount)).ToString().PadRight(45));
                                computeInfoStreamWriter.Write(fileSystemAccessRule.FileSystemRights.ToString().PadRight(30));
                                computeInfoStreamWriter.WriteLine(fileSystemAccessRule.AccessControlType);
                            }
                            catch (Exception ex)
                            {
                                computeInfoStreamWriter.WriteLine(ex.Message);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        computeInfoStreamWriter.WriteLine(ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                computeInfoStreamWriter.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 收集Ping信息
        /// </summary>
        private static void GrabPingTestInformation(StreamWriter computeInfoStreamWriter, string pingUrl)
        {
            try
            {
                computeInfoStreamWriter.WriteLine("---------------------ping信息测试---------------------");
                List<string> remoteInfoList = new List<string>();
                // Hosts are separated by semicolons, so a;b gives two hosts. A trailing semicolon
                // adds an empty entry whose Send throws, and that is reported as a message line. A
                // null pingUrl throws here, so the section holds only its header and the error.
                string[] remoteInfoArray = pingUrl.Split(';');

                foreach (string host in remoteInfoArray)
                {
                    remoteInfoList.Add(host);
                }

                // One Ping is reused for every host, one after another, each waiting up to 1000
                // ms, so every unanswered host adds about a second to the report.
                Ping ping = new Ping();
                PingReply reply = null;
                foreach (string remoteHost in remoteInfoList)
                {
                    try
                    {
                        reply = ping.Send(remoteHost, 1000);
                        // Any status other than Success, including a timeout, gives a Fail line
                        // without the reason, and only success lines pad the host to 40
                        // characters.
                        if (reply != null && reply.Status == IPStatus.Success)
                        {
                            computeInfoStreamWriter.WriteLine("ping " + remoteHost.PadRight(40) + " " + ": Success，Time = " + reply.RoundtripTime + "ms");
                        }
                        else
                        {
                            computeInfoStreamWriter.WriteLine("ping " + remoteHost + " " + ": Fail");
                        }
                    }
                    catch (Exception ex)
                    {
                        computeInfoStreamWriter.WriteLine(ex.Message);
                    }
                }
                ping.Dispose();
            }
            catch (Exception ex)
            {
                computeInfoStreamWriter.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 收集网络连接信息
        /// </summary>
        private static void GrabNetWorkInformation(StreamWriter computeInfoStreamWriter)
        {
            try
            {
                NetworkInterface[] network = NetworkInterface.GetAllNetworkInterfaces();
                int netNumber = 0;
                foreach (NetworkInterface net in network)
                {
                    try
                    {
                        // The count is taken before anything else in the body, so an adapter that
                        // throws part-way still has its numbered header, followed by the message.
                        netNumber++;
                        computeInfoStreamWriter.WriteLine("---------------------第" + netNumber + "个适配器信息---------------------");
                        computeInfoStreamWriter.WriteLine(net.NetworkInterfaceType + "适配器 " + net.Name + ":");
                        computeInfoStreamWriter.WriteLine("描述：" + net.Description);
                        // Only Up and Down write a connectivity line; other states such as
                        // Dormant, Testing or Unknown write nothing between the description and
                        // the blank line.
                        if ("up".Equals(net.OperationalStatus.ToString().ToLower()))
                        {
                            computeInfoStreamWriter.WriteLine("连接性(IPv4/IPv6):已连接到 Internet");
                        }
                        else if ("down".Equals(net.OperationalStatus.ToString().ToLower()))
                        {
                            computeInfoStreamWriter.WriteLine("连接性(IPv4/IPv6):已断开连接");
                        }
                        computeInfoStreamWriter.WriteLine();
                        // GetIPv4Statistics is called separately for each value, so the received
                        // and sent counts come from two readings. If it throws, the message
                        // follows the lines already written.
                        computeInfoStreamWriter.WriteLine("该接口收到的字节数：" + net.GetIPv4Statistics().BytesReceived.ToString());
                        computeInfoStreamWriter.WriteLine("该接口发送的字节数：" + net.GetIPv4Statistics().BytesSent.ToString());
                    }
                    catch (Exception ex)
                    {
                        computeInfoStreamWriter.WriteLine(ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                computeInfoStreamWriter.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 收集日志信息
        /// </summary>
        private static void GrabErrorEventLog(StreamWriter computeInfoStreamWriter)
        {
            try
            {
                computeInfoStreamWriter.WriteLine("---------------------计算机应用程序Crash事件日志---------------------");
                EventLog myEventLog = new EventLog();
                // Reads the Application log on the local machine. Every entry is visited, so the
                // time taken grows with the size of the log.
                myEventLog.Log = "Application";
                StringBuilder entryLine;
                foreach (EventLogEntry entry in myEventLog.Entries)
                {
                    try
                    {
                        entryLine = new StringBuilder();

                        if (entry.EntryType == EventLogEntryType.Error)
                        {
                            // Only Error entries whose message contains either of the two
                            // executable names are written. Contains compares ordinally and is
                            // case-sensitive, so a name written with different letter case is
                            // skipped.
                            if (entry.Message.ToString().Contains("GALVORIO Cloud.exe") || entry.Message.ToString().Contains("SyncFile.exe"))
                            {
                                entryLine.Append("类型：" + entry.EntryType.ToString() + ";");
                                // The date and time use the current culture's long formats.
                                entryLine.Append("日期" + entry.TimeGenerated.ToLongDateString() + ";");
                                entryLine.Append("时间" + entry.TimeGenerated.ToLongTimeString() + ";");
                                entryLine.Append("来源" + entry.Source.ToString() + ";");
                                computeInfoStreamWriter.WriteLine(entryLine);
                                // The full event message follows the summary line, and a line of
                                // asterisks then ends the entry.
                                computeInfoStreamWriter.WriteLine("机器名称：" + entry.Message.ToString());
                                computeInfoStreamWriter.WriteLine("***************************************************");
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        computeInfoStreamWriter.WriteLine(ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                computeInfoStreamWriter.WriteLine(ex.Message);
            }
        }

    }
}
