/*
 * Converts alerter settings between stored seconds and hours shown in a form:
 * ConvertSourseAlertArgs divides time windows by 3600 for display, and ConvertTargetAlertArgs
 * multiplies them back before saving. Both methods match each Alerter's name against the private
 * constants at the bottom, change the object in place and copy its reference into a new list.
 * Because the objects are shared, the caller's original list sees the new values too, and running
 * either method twice on the same objects scales the times twice. Names that match no constant are
 * dropped in both directions.
 */
using System;
using System.Collections.Generic;
using System.Transactions;
using MelvoZa.Common;
using MelvoZa.Core.SignalrService;
using MelvoZa.Api;
using Microsoft.AspNetCore.Http;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// The class keeps no state of its own in this code. The two conversions are meant to be used
    /// as a pair around editing, one on load and one on save.
    /// </summary>
    public class SystemWarningManager : RichClientControl
    {
        #region 所有报警参数转为小时做单位
        /// <summary>
        /// Converts stored thresholds from seconds to hours for display. Entries are changed in
        /// place. Alerters with an unknown name are dropped from the returned list.
        /// </summary>
        private List<Alerter> ConvertSourseAlertArgs(List<Alerter> _sourseAlertlist)
        {
            // Only a new list is created here. The Alerter objects are the caller's own, so
            // changing AlerterUnitTime below also changes the entries in _sourseAlertlist.
            List<Alerter> newlist = new List<Alerter>();
            foreach (Alerter alerter in _sourseAlertlist)
            {
                // A switch on a string compares case-sensitively. There is no default branch, so a
                // name such as "downloadalerter" matches nothing and is left out of newlist.
                switch (alerter.AlerterName)
                {
                    case FILE_DOWNLOAD_ALERT:
                        {
                            // This is integer-style division when AlerterUnitTime is integral, so
                            // 5400 seconds becomes 1 hour and the half hour is lost.
                            alerter.AlerterUnitTime = alerter.AlerterUnitTime / 3600;
                            newlist.Add(alerter);
                            break;
                        }
                    case FILE_DELETE_ALERT:
                        {
                            alerter.AlerterUnitTime = alerter.AlerterUnitTime / 3600;
                            newlist.Add(alerter);
                            break;
                        }
                    case FILE_INDEX_ALERT:
                        {
                            alerter.AlerterUnitTime = alerter.AlerterUnitTime / 3600;
                            newlist.Add(alerter);
                            break;
                        }
                    // Memory, storage, CPU and licence alerters have no time window in hours and
                    // pass through unchanged.
                    case PHYSICAL_MEMORY_ALERT:
                        {
                            newlist.Add(alerter);
                            break;
                        }
                    // Conversion and preview windows are handled like download, delete and index.
                    // All five of these are the only alerters whose time is scaled.
                    case FILE_CONVERT_ALERT:
                        {
                            alerter.AlerterUnitTime = alerter.AlerterUnitTime / 3600;
                            newlist.Add(alerter);
                            break;
                        }
                    case FILE_STORAGE_ALERT:
                        {
                            newlist.Add(alerter);
                            break;
                        }
                    case CPU_USAGE_ALERT:
                        {
                            newlist.Add(alerter);
                            break;
                        }
                    case License_End_ALERT:
                        {
                            newlist.Add(alerter);
                            break;
                        }
                    case Preview_ALERT:
                        {
                            alerter.AlerterUnitTime = alerter.AlerterUnitTime / 3600;
                            newlist.Add(alerter);
                            break;
                        }
                }
            }
            // The returned list keeps the input order. It is shorter than the input by the number
            // of unknown names, and it is empty for an empty input.
            return newlist;
        }
        /// <summary>
        /// Converts hours from the form back to seconds before saving. Entries are changed in
        /// place, and unknown names are dropped.
        /// </summary>
        private List<Alerter> ConvertTargetAlertArgs(List<Alerter> _targetAlertlist)
        {
            // This is a fresh list over the same objects, just as in ConvertSourseAlertArgs. The
            // submitted list's entries therefore hold seconds after this call.
            List<Alerter> newlist = new List<Alerter>();
            foreach (Alerter alerter in _targetAlertlist)
            {
                // Alerters with a value of zero or less are left out, which turns them off.
                // Convert.ToInt32 throws if AlerterValue is not numeric.
                if (Convert.ToInt32(alerter.AlerterValue) > 0)
                {
                    // The value check runs before the name match. An unknown name with a positive
                    // value is still dropped, and so is a known name with value 0.
                    switch (alerter.AlerterName)
                    {
                        case FILE_DOWNLOAD_ALERT:
                            {
                                // For example, 2 hours becomes 7200 seconds, the reverse of the
                                // division in ConvertSourseAlertArgs.
                                alerter.AlerterUnitTime = alerter.AlerterUnitTime * 3600;
                                newlist.Add(alerter);
                                break;
                            }
                        case FILE_DELETE_ALERT:
                            {
                                alerter.AlerterUnitTime = alerter.AlerterUnitTime * 3600;
                                newlist.Add(alerter);
                                break;
                            }
                        case FILE_INDEX_ALERT:
                            {
                                alerter.AlerterUnitTime = alerter.AlerterUnitTime * 3600;
                                newlist.Add(alerter);
                                break;
                            }
                        case PHYSICAL_MEMORY_ALERT:
                            {
                                newlist.Add(alerter);
                                break;
                            }
                        // With whole-hour input the round trip is exact: 3 hours becomes 10800
                        // seconds. Any hours lost to the division on load are not restored.
                        case FILE_CONVERT_ALERT:
                            {
                                alerter.AlerterUnitTime = alerter.AlerterUnitTime * 3600;
                                newlist.Add(alerter);
                                break;
                            }
                        case FILE_STORAGE_ALERT:
                            {
                                newlist.Add(alerter);
                                break;
                            }
                        case CPU_USAGE_ALERT:
                            {
                                newlist.Add(alerter);
                                break;
                            }
                        case License_End_ALERT:
                            {
                                // The licence-end alerter's time is forced to 0, whatever was
                                // submitted.
                                alerter.AlerterUnitTime = 0;
                                // Memory, storage and CPU above keep whatever time was submitted.
                                // Only the licence-end entry is reset before saving.
                                newlist.Add(alerter);
                                break;
                            }
                        case Preview_ALERT:
                            {
                                alerter.AlerterUnitTime = alerter.AlerterUnitTime * 3600;
                                newlist.Add(alerter);
                                break;
                            }
                    }
                }
            }
            // The result holds only known alerters with a positive value. If every value is 0, an
            // empty list is returned.
            return newlist;
        }
        #endregion


        /// <summary>
        /// These strings must match AlerterName exactly, since both switches compare against them.
        /// A new alerter kind needs its own case in both methods, or it is silently dropped on load
        /// and on save.
        /// </summary>
        private const String FILE_DOWNLOAD_ALERT = "DownloadAlerter";
        private const String FILE_DELETE_ALERT = "DeleteAlerter";
        private const String FILE_INDEX_ALERT = "IndexAlerter";
        private const String PHYSICAL_MEMORY_ALERT = "MemoryAlerter";
        private const String FILE_CONVERT_ALERT = "ConvertAlerter";
        private const String FILE_STORAGE_ALERT = "StorageAlerter";
        private const String CPU_USAGE_ALERT = "CpuAlerter";
        /// <summary>
        /// This name marks the alerter that ConvertTargetAlertArgs saves with a unit time of 0.
        /// ConvertSourseAlertArgs leaves its time unscaled.
        /// </summary>
        private const String License_End_ALERT = "TimeEndAlerter";
        private const String Preview_ALERT = "PreviewAlerter";
    }
}
