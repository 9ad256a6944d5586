/*
 * Fires one-shot analytics events once an entry point has been called Y times within X
 * milliseconds, or once begin/end pairs add up to Y milliseconds within an X-millisecond window,
 * with Y and X read from the game settings. Every public method first skips events already in the
 * in-memory sent set and needs both values above zero. Count events append the current epoch time
 * to a list, scan it for a qualifying run, drop stale entries and save it as JSON. Time spent
 * appends to a begin list and, on end, to an index-matched end list before the same kind of scan.
 * A persisted flag keyed by the Y_X pair stops a fired event from firing again in later runs.
 */
using Core.Analytics;
using System.Collections.Generic;
using Core.Utils;
using Kanga;

namespace Kanga
{
    public static class AnalyticUAEvents
    {
        public const string EVENT_YSESSIONINXHOURS_ID = "_Y_SessionsIn_X_Milliseconds";
        public const string EVENT_YTIMESPENTINXHOURS_ID = "_Y_TimeSpentIn_X_Milliseconds";
        public const string EVENT_YADSWATCHEDINXHOURS_ID = "_Y_AdsWatchedIn_X_Milliseconds";
        public const string EVENT_YINTERADSWATCHEDINXHOURS_ID = "_Y_InterAdsWatchedIn_X_Milliseconds";
        public const string EVENT_YREWARDADSWATCHEDINXHOURS_ID = "_Y_RewardAdsWatchedIn_X_Milliseconds";
        public const string EVENT_YPLAYABLEADSWATCHEDINXHOURS_ID = "_Y_PlayableAdsWatchedIn_X_Milliseconds";
        public const string EVENT_YADSCLICKEDINXHOURS_ID = "_Y_AdsClickedIn_X_Milliseconds";

        /// <summary>
        /// IDs of events fired or found flagged as sent; every public method checks it first, so a
        /// fired event does no further work for the rest of the process.
        /// </summary>
        private static HashSet<string> s_eventSent = new HashSet<string>();

        /// <summary>
        /// Per-event timestamp lists in epoch milliseconds, null until first use, when they are
        /// loaded from saved data; new entries are appended in call order.
        /// </summary>
        private static List<long> s_YSessionsInXHours;
        private static List<long> s_YAdsWatchedInXHours;
        private static List<long> s_YInterAdsWatchedInXHours;
        private static List<long> s_YRewardAdsWatchedInXHours;
        private static List<long> s_YPlayableAdsWatchedInXHours;
        private static List<long> s_YAdsClickedInXHours;

        
        /// <summary>
        /// Begin and end times of time-spent periods; entry k of each list forms one period, so
        /// both lists must keep the same length.
        /// </summary>
        private static List<long> s_YTimeSpentInXHoursStart;
        private static List<long> s_YTimeSpentInXHoursEnd;

        private const string SUFFIX_END = "End";
        private const string SUFFIX_BEGIN = "Begin";

        /// <summary>
        /// Records the start of a period; the begin list is saved only when EndYTimeSpentInXHours
        /// runs, so a begin with no later end is never persisted.
        /// </summary>
        public static void BeginYTimeSpentInXHours()
        {
            if (!s_eventSent.Contains(EVENT_YTIMESPENTINXHOURS_ID))
            {
                KangaObjects.GameSettings gameSett = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
                if (gameSett != null && gameSett.userAdquisitionEventsSettings != null && gameSett.userAdquisitionEventsSettings.YTimeSpentInXMilliseconds != null)
                {
                    int yParam = gameSett.userAdquisitionEventsSettings.YTimeSpentInXMilliseconds.Y;
                    int xParam = gameSett.userAdquisitionEventsSettings.YTimeSpentInXMilliseconds.X;
                    // A zero or negative Y or X disables the event without recording anything.
                    if (yParam > 0 && xParam > 0)
                    {
                        SendEventGenericPeriodStart(ref s_YTimeSpentInXHoursStart, yParam, xParam, AnalyticUAEvents.EVENT_YTIMESPENTINXHOURS_ID);
                    }
                }
            }
        }

        /// <summary>
        /// Closes the period opened by the latest begin call and checks whether the accumulated
        /// time now qualifies.
        /// </summary>
        public static void EndYTimeSpentInXHours()
        {
            if (!s_eventSent.Contains(EVENT_YTIMESPENTINXHOURS_ID))
            {
                KangaObjects.GameSettings gameSett = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
                if (gameSett != null && gameSett.userAdquisitionEventsSettings != null && gameSett.userAdquisitionEventsSettings.YTimeSpentInXMilliseconds != null)
                {
                    int yParam = gameSett.userAdquisitionEventsSettings.YTimeSpentInXMilliseconds.Y;
                    int xParam = gameSett.userAdquisitionEventsSettings.YTimeSpentInXMilliseconds.X;

                    if (yParam > 0 && xParam > 0)
                    {
                        SendEventGenericPeriodStop(ref s_YTimeSpentInXHoursStart, ref s_YTimeSpentInXHoursEnd, yParam, xParam, AnalyticUAEvents.EVENT_YTIMESPENTINXHOURS_ID);
                    }
                }
            }
        }

        /// <summary>
        /// Each TryToSend method counts one occurrence; the settings entry gives Y as the required
        /// count and X as the window length in milliseconds.
        /// </summary>
        public static void TryToSendEventYSessionsInXHours()
        {
            if (!s_eventSent.Contains(EVENT_YSESSIONINXHOURS_ID))
            {
                KangaObjects.GameSettings gameSett = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
                if (gameSett != null && gameSett.userAdquisitionEventsSettings != null && gameSett.userAdquisitionEventsSettings.YSessionsInXMilliseconds != null)
                {
                    int yParam = gameSett.userAdquisitionEventsSettings.YSessionsInXMilliseconds.Y;
                    int xParam = gameSett.userAdquisitionEventsSettings.YSessionsInXMilliseconds.X;

                    if (yParam > 0 && xParam > 0)
                    {
                        SendEventGenericCount(ref s_YSessionsInXHours, yParam, xParam, AnalyticUAEvents.EVENT_YSESSIONINXHOURS_ID);
                    }
                }
            }
        }

        public static void TryToSendEventYAdsWatchedInXHours()
        {
            if (!s_eventSent.Contains(EVENT_YADSWATCHEDINXHOURS_ID))
            {
                KangaObjects.GameSettings gameSett = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
                if (gameSett != null && gameSett.userAdquisitionEventsSettings != null && gameSett.userAdquisitionEventsSettings.YAdsWatchedInXMilliseconds != null)
                {
                    int yParam = gameSett.userAdquisitionEventsSettings.YAdsWatchedInXMilliseconds.Y;
                    int xParam = gameSett.userAdquisitionEventsSettings.YAdsWatchedInXMilliseconds.X;

                    if (yParam > 0 && xParam > 0)
                    {
                        SendEventGenericCount(ref s_YAdsWatchedInXHours, yParam, xParam, AnalyticUAEvents.EVENT_YADSWATCHEDINXHOURS_ID);
                    }
                }
            }
        }

        public static void TryToSendEventYInterAdsWatchedInXHours()
        {
            if (!s_eventSent.Contains(EVENT_YINTERADSWATCHEDINXHOURS_ID))
            {
                KangaObjects.GameSettings gameSett = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
                if (gameSett != null && gameSett.userAdquisitionEventsSettings != null && gameSett.userAdquisitionEventsSettings.YInterAdsWatchedInXMilliseconds != null)
                {
                    int yParam = gameSett.userAdquisitionEventsSettings.YInterAdsWatchedInXMilliseconds.Y;
                    int xParam = gameSett.userAdquisitionEventsSettings.YInterAdsWatchedInXMilliseconds.X;

                    if (yParam > 0 && xParam > 0)
                    {
                        SendEventGenericCount(ref s_YInterAdsWatchedInXHours, yParam, xParam, AnalyticUAEvents.EVENT_YINTERADSWATCHEDINXHOURS_ID);
                    }
                }
            }
        }

        public static void TryToSendEventYRewardAdsWatchedInXHours()
        {
            if (!s_eventSent.Contains(EVENT_YREWARDADSWATCHEDINXHOURS_ID))
            {
                KangaObjects.GameSettings gameSett = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
                if (gameSett != null && gameSett.userAdquisitionEventsSettings != null && gameSett.userAdquisitionEventsSettings.YRewardAdsWatchedInXMilliseconds != null)
                {
                    int yParam = gameSett.userAdquisitionEventsSettings.YRewardAdsWatchedInXMilliseconds.Y;
                    int xParam = gameSett.userAdquisitionEventsSettings.YRewardAdsWatchedInXMilliseconds.X;

                    if (yParam > 0 && xParam > 0)
                    {
                        SendEventGenericCount(ref s_YRewardAdsWatchedInXHours, yParam, xParam, AnalyticUAEvents.EVENT_YREWARDADSWATCHEDINXHOURS_ID);
                    }
                }
            }
        }

        public static void TryToSendEventYPlayableAdsWatchedInXHours()
        {
            if (!s_eventSent.Contains(EVENT_YPLAYABLEADSWATCHEDINXHOURS_ID))
            {
                KangaObjects.GameSettings gameSett = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
                if (gameSett != null && gameSett.userAdquisitionEventsSettings != null && gameSett.userAdquisitionEventsSettings.YPlayableAdsWatchedInXMilliseconds != null)
                {
                    int yParam = gameSett.userAdquisitionEventsSettings.YPlayableAdsWatchedInXMilliseconds.Y;
                    int xParam = gameSett.userAdquisitionEventsSettings.YPlayableAdsWatchedInXMilliseconds.X;

                    if (yParam > 0 && xParam > 0)
                    {
                        SendEventGenericCount(ref s_YPlayableAdsWatchedInXHours, yParam, xParam, AnalyticUAEvents.EVENT_YPLAYABLEADSWATCHEDINXHOURS_ID);

                    }
                }
            }
        }
        public static void TryToSendEventYAdsClickedInXHours()
        {
            if (!s_eventSent.Contains(EVENT_YADSCLICKEDINXHOURS_ID))
            {
                KangaObjects.GameSettings gameSett = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
                if (gameSett != null && gameSett.userAdquisitionEventsSettings != null && gameSett.userAdquisitionEventsSettings.YAdsClickedInXMilliseconds != null)
                {
                    int yParam = gameSett.userAdquisitionEventsSettings.YAdsClickedInXMilliseconds.Y;
                    int xParam = gameSett.userAdquisitionEventsSettings.YAdsClickedInXMilliseconds.X;

                    if (yParam > 0 && xParam > 0)
                    {
                        SendEventGenericCount(ref s_YAdsClickedInXHours, yParam, xParam, AnalyticUAEvents.EVENT_YADSCLICKEDINXHOURS_ID);
                    }
                }
            }
        }

        /// <summary>
        /// On the first call in a process the list is null: a saved flag for this Y_X pair marks
        /// the event sent and records nothing; otherwise the saved list is loaded. The new
        /// timestamp is then added and analyzed, and the trimmed list is saved.
        /// </summary>
        private static void SendEventGenericCount(ref List<long> timeStampList, int countRequeriment, int millisWindow, string eventID)
        {
            if (timeStampList == null)
            {
                string param = countRequeriment + "_" + millisWindow;
                // The flag key includes Y and X, so new values in the settings give a key that an
                // earlier firing does not block.
                bool wasSent = SaveDataManager.GetBool(eventID, param, false);
                if (wasSent)
                {
                    s_eventSent.Add(eventID);
                    return;
                }
                LoadList(ref timeStampList, eventID);
            }
            long time = Date.GetEpochTimeMills();
            timeStampList.Add(time);
            AnalyzeTimeStamps(ref timeStampList, countRequeriment, millisWindow, eventID);
            SaveList(ref timeStampList, eventID);
        }
        /// <summary>
        /// Only loads and appends; the begin list reaches storage when the stop method saves it.
        /// </summary>
        private static void SendEventGenericPeriodStart(ref List<long> timeStampListStart, int timeRequeriment, int millisWindow, string eventID)
        {
            if (timeStampListStart == null)
            {
                string param = timeRequeriment + "_" + millisWindow;
                bool wasSent = SaveDataManager.GetBool(eventID, param, false);
                if (wasSent)
                {
                    s_eventSent.Add(eventID);
                    return;
                }
                LoadList(ref timeStampListStart, eventID + SUFFIX_BEGIN);
            }
            timeStampListStart.Add(Date.GetEpochTimeMills());
        }
        /// <summary>
        /// Loads either list not yet in memory and appends the end time; the pairs are analyzed
        /// only while both lists have equal length, and both lists are saved in every case.
        /// </summary>
        private static void SendEventGenericPeriodStop(ref List<long> timeStampListStart, ref List<long> timeStampListStop, int timeRequeriment, int millisWindow, string eventID)
        {
            if (timeStampListStop == null)
            {
                LoadList(ref timeStampListStop, eventID + SUFFIX_END);
            }
            if (timeStampListStart == null)
            {
                LoadList(ref timeStampListStart, eventID + SUFFIX_BEGIN);
            }
            long time = Date.GetEpochTimeMills();
            timeStampListStop.Add(time);

            // Example: begin [1000] and end [2000] stay paired if they did not qualify, but a
            // second end without a begin gives lengths 1 and 2, so both lists are emptied.
            if (timeStampListStop.Count != timeStampListStart.Count)
            {
                //Revisar que siempre nos hayan quedado el mismo número de timestamps. En caso contrario, puede la lista se haya podido corromper al grabar el juego.
                timeStampListStop.Clear();
                timeStampListStart.Clear();
            }
            else
            {

                AnalyzeTimePeriods(ref timeStampListStart, ref timeStampListStop, timeRequeriment, millisWindow, eventID);
            }
            SaveList(ref timeStampListStop, eventID + SUFFIX_END);
            SaveList(ref timeStampListStart, eventID + SUFFIX_BEGIN);
        }
        /// <summary>
        /// Walks the list from the oldest entry; where a run of Y entries starting at i fits within
        /// X ms the event is sent and those entries are marked, otherwise an entry older than X ms
        /// relative to now is marked as stale.
        /// </summary>
        private static void AnalyzeTimeStamps(ref List<long> timeStamps, int countRequeriment, int millisWindow, string eventID)
        {
            List<int> markedItems = new List<int>();
            for (int i = 0; i < timeStamps.Count; i++)
            {
                // With Y=3 and X=60000, stamps [0, 20000, 50000] pass at i=0 because both later
                // ones lie within 60000 of 0, so all three are marked.
                bool enoughItemsInTime = IsThereEnoughTimeStampsInTimeWindow(i, timeStamps, countRequeriment, millisWindow);

                if (enoughItemsInTime)
                {
                    SendEvent(eventID, countRequeriment, millisWindow);
                    int end = i + countRequeriment;
                    for (int j = i; j < end; j++)
                    {
                        markedItems.Add(j);
                    }
                    i = end;
                    continue;

                }
                long time = Date.GetEpochTimeMills();
                // The age is measured against the current time; an entry already more than X ms
                // old can never start a qualifying run with entries added later.
                if ((time - timeStamps[i]) > millisWindow)
                {
                    markedItems.Add(i);
                }
            }
            // Marks were added in ascending index order, so removing from the back keeps the
            // remaining marked indices valid.
            for (int i = markedItems.Count - 1; i >= 0; i--)
            {
                int index = markedItems[i];
                timeStamps.RemoveAt(index);
            }
            
        }
        
        /// <summary>
        /// Same scan as AnalyzeTimeStamps but over periods: limit returns how many periods from i
        /// were needed to reach Y milliseconds, those are marked after sending, and a period whose
        /// begin is over X ms old is marked as stale.
        /// </summary>
        private static void AnalyzeTimePeriods(ref List<long> timeStampsStart, ref List<long> timeStampsStop, int timeRequeriment, int millisWindow, string eventID)
        {
            List<int> markedItems = new List<int>();
            for (int i = 0; i < timeStampsStart.Count; i++)
            {
                int limit = 0;
                bool enoughItemsInTime = IsThereEnoughTimeAccumulatedInTimeWindow(i, ref limit, timeStampsStart, timeStampsStop, timeRequeriment, millisWindow);
                
                if (enoughItemsInTime)
                {
                    SendEvent(eventID, timeRequeriment, millisWindow);
                    int end = i + limit;
                    for (int j = i; j < end; j++)
                    {
                        markedItems.Add(j);
                    }
                    i = end;
                    continue;
                    
                }
                long time = Date.GetEpochTimeMills();
                if ((time - timeStampsStart[i]) > millisWindow)
                {
                    markedItems.Add(i);
                }
            }
            
            // Removes the same index from both lists so begin and end entries stay paired.
            for (int i = markedItems.Count - 1; i >= 0; i--)
            {
                int index = markedItems[i];
                timeStampsStop.RemoveAt(index);
                timeStampsStart.RemoveAt(index);
            }
            
        }

        /// <summary>
        /// Counts the entry at index plus up to Y-1 following entries, failing at the first one
        /// more than X ms after the start; with fewer than Y entries left the count stays short and
        /// the result is false. For Y=1 the loop never runs and the result is true.
        /// </summary>
        private static bool IsThereEnoughTimeStampsInTimeWindow(int index, List<long> timeStamps, int countRequeriment, int millisWindow)
        {
            long timeStart = timeStamps[index];
            int count = 1;

            for (int i = 1; i < countRequeriment && (index + i) < timeStamps.Count; i++)
            {
                long iTime = timeStamps[(index + i)];
                if ((iTime - timeStart) <= millisWindow)
                {
                    count++;
                    continue;
                }

                return false;

            }
            return (count >= countRequeriment);
        }

        /// <summary>
        /// Sums end-minus-begin durations from index onward while each period begins within X ms of
        /// the first, returning true as soon as the sum reaches Y; count ends as the number of
        /// periods summed. Example: periods 0–200000 and 1000000–1150000 with Y=300000 and
        /// X=3600000 reach 350000 at the second period, so it returns true with count 2.
        /// </summary>
        private static bool IsThereEnoughTimeAccumulatedInTimeWindow(int index, ref int count, List<long> timeStampsStart, List<long> timeStampsStop, int timerRequeriment, int millisWindow)
        {
            count = 0;

            long accTime = 0;
            long timeStart = timeStampsStart[index];
            do
            {
                accTime += (timeStampsStop[index] - timeStampsStart[index]);
                count++;

                index++;
                if (accTime >= timerRequeriment)
                {
                    return true;
                }
            }
            while (index < timeStampsStart.Count && (timeStampsStart[index] - timeStart) <= millisWindow);
            return false;
        }


        /// <summary>
        /// Reads the JSON saved under the shared analytics section for this key; the Begin and End
        /// suffixes keep the two time-spent lists under separate keys.
        /// </summary>
        private static void LoadList(ref List<long> timeStampList, string eventId)
        {
            string json = SaveDataManager.GetString("analytics_UA_events_timeStamps", eventId, null);
            timeStampList = LoadJson(json);
        }
        /// <summary>
        /// A missing value yields an empty list; otherwise each decoded element is unboxed as a
        /// long.
        /// </summary>
        private static List<long> LoadJson(string jSon)
        {
            
            List<long> timeStampsList = new List<long>();


            if (jSon != null)
            {
                System.Collections.ArrayList list = JSON.JsonDecode(jSon) as System.Collections.ArrayList;

                for (int i = 0; i < list.Count; i++)
                {
                    timeStampsList.Add((long)list[i]);
                }
            }

            return timeStampsList;
        }
        
        /// <summary>
        /// Overwrites the saved JSON array for this key, writing an empty array once every entry
        /// has been removed.
        /// </summary>
        private static void SaveList(ref List<long> timeStampList, string eventID)
        {

            string json = JSON.JsonEncode(new System.Collections.ArrayList(timeStampList));
           SaveDataManager.SetString("analytics_UA_events_timeStamps", eventID, json);
        }

        

        /// <summary>
        /// Persists the sent flag for this Y_X pair and marks the ID in memory, then builds the
        /// dispatched name by replacing the _Y_ and _X_ markers: "_Y_SessionsIn_X_Milliseconds"
        /// with Y=5 and X=86400000 becomes "5SessionsIn86400000Milliseconds".
        /// </summary>
        private static void SendEvent(string eventName, int Yparam, int Xparam)
        {
            string param = Yparam + "_" + Xparam;
            SaveDataManager.SetBool(eventName, param, true);
            s_eventSent.Add(eventName);
            eventName = eventName.Replace("_Y_", Yparam.ToString());
            eventName = eventName.Replace("_X_", Xparam.ToString());
            Dispatcher.SendEvent(eventName);
        }
    }
}
