/*
 * Reads Activities.config from the application root into a static dictionary, built from its
 * appSettings element, and answers lookups keyed by an activity type id string. Each value is a
 * comma-separated list: item 0 is the caption, item 1 the editor image and item 2 the image for
 * multiple forms. GetValues calls EnsureItems, which loads the file on first use and throws if
 * loading left the dictionary null. Load errors are logged rather than thrown, so the single
 * exception from EnsureItems is the caller's only signal.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Web;
using System.Xml;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio
{
    public class ActivitiesUtil
    {
        /// <summary>
        /// The field is null until the first successful load and is never reset afterwards, so
        /// edits to the file after that load are not picked up.
        /// </summary>
        static IDictionary appSettingsDictionary;

        /// <summary>
        /// A failed load leaves the field null, so the next call tries to read the file again.
        /// </summary>
        private static void EnsureItems()
        {
            if (appSettingsDictionary == null)
            {
                if (!ProcessActivitiesParameters())
                {
                    throw new Exception("Cannot load Activities.config");
                }
            }
        }

        /// <summary>
        /// Process activities parameters.
        /// </summary>
        private static bool ProcessActivitiesParameters()
        {
            try
            {
                // MapPath needs a current HttpContext, so this only works while a request is being
                // handled. Outside a request the outer catch logs the failure.
                string filePath = HttpContext.Current.Server.MapPath("~") + "/Activities.config";
                if (File.Exists(filePath))
                {
                    try
                    {
                        XmlDocument xmlDocument = new XmlDocument();

                        XmlTextReader xmlReader = new XmlTextReader(filePath);
                        // With a null resolver, external DTDs and entities referenced by the file
                        // are not fetched while loading.
                        xmlReader.XmlResolver = null;
                        xmlDocument.Load(xmlReader);
                        xmlReader.Close();

                        // GetElementsByTagName matches at any depth. If the file holds several
                        // appSettings elements, each one overwrites the dictionary, so the last
                        // one wins.
                        XmlNodeList nodeList = xmlDocument.GetElementsByTagName("appSettings");
                        foreach (XmlNode nodeItem in nodeList)
                        {
                            if (nodeItem.LocalName == "appSettings")
                            {
                                // DictionarySectionHandler turns the add key/value child elements
                                // into a dictionary.
                                var successer = new DictionarySectionHandler();
                                appSettingsDictionary = (IDictionary)successer.Create(null, null, nodeItem);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        DiagnosticUtility.EventLog.LogError("ActivitiesUtil,", ex);
                    }
                }
                else
                {
                    DiagnosticUtility.EventLog.LogError("Cannot find Activities.config,");
                }
            }
            catch(Exception ex)
            {
                DiagnosticUtility.EventLog.LogError("ActivitiesUtil,", ex);
            }

            // Success is judged only by whether the dictionary is set, so a file that exists but
            // has no appSettings element still counts as a failure.
            if (appSettingsDictionary != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the key is missing. Parts are not trimmed, so "Approve, a.png" yields
        /// " a.png" as item 1.
        /// </summary>
        static string[] GetValues(string key)
        {
            EnsureItems();

            if (appSettingsDictionary.Contains(key))
            {
                return ((string)appSettingsDictionary[key]).Split(',');
            }
            return null;
        }

        public static string GetActivityCaption(Guid activityTypeId)
        {
            string[] items = GetValues(activityTypeId.ToString());
            if (items != null && items.Length > 0)
            {
                return items[0];
            }
            return string.Empty;
        }

        public static string GetActivityEditorImage(SelleZo.Sequence.Activity activity)
        {
            // Non-form activities and TaskActivity take item 1. Other form activities choose their
            // image by Form.IsMultiple.
            var formActivity = activity as FormActivity;
            if (formActivity == null || formActivity is TaskActivity)
            {
                string[] items = GetValues(WfUtil.GetActivityTypeId(activity).ToString());
                if (items != null && items.Length > 1)
                {
                    return items[1];
                }
                return string.Empty;
            }
            return GetFormEditorImage(WfUtil.GetActivityTypeId(activity), formActivity.Form.IsMultiple);
        }

        /// <summary>
        /// For the value "Approve,one.png,many.png", a multiple form gets many.png and a single
        /// form gets one.png. With only two items, a multiple form gets an empty string rather than
        /// item 1.
        /// </summary>
        private static string GetFormEditorImage(Guid activityTypeId, bool isMultiple)
        {
            string[] items = GetValues(activityTypeId.ToString());
            if (items != null)
            {
                if (isMultiple)
                {
                    if (items.Length > 2)
                    {
                        return items[2];
                    }
                }
                else if (items.Length > 1)
                {
                    return items[1];
                }
            }
            return string.Empty;
        }
    }
}
