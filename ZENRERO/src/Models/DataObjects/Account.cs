using System;
using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// Account settings as the server sends them. Each JsonProperty string is the wire name:
    /// renaming a C# property keeps the mapping, but editing an attribute string breaks it. The
    /// check-in durations are plain ints, so a key missing from the JSON leaves 0, which looks the
    /// same as a real zero. CivilityPreference and the weekday flags are bool?, so null (never set)
    /// stays distinct from false. There is one first/second pair per contact type (Lead, Prospect,
    /// Client, Other) plus an untyped pair, and each pair is read on its own.
    /// </summary>
    public class Account : BaseDataObject
    {

        #region Attributes
        #region Informations
        /// <summary>
        /// Account name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Account type
        /// BtoB
        /// BtoC
        /// BtoBtoC
        /// </summary>
        [JsonProperty("accountType")]
        public string AccountType { get; set; }

        /// <summary>
        /// Date when the user uses the app for the first time
        /// null if it's the first time the user uses the app
        /// </summary>
        [JsonProperty("hasBeenInitiatedAt")]
        public DateTime? HasBeenInitiatedAt { get; set; }

        /// <summary>
        /// Subscription Ending Date 
        /// </summary>
        [JsonProperty("expirationDate")]
        public DateTime? ExpirationDate { get; set; }

        #endregion
        #region Preferences
        /// <summary>
        /// Display of the account
        /// default: both
        /// if both: you have to set the default account
        /// </summary>
        [JsonProperty("displayPreference")]
        public string DisplayPreference { get; set; }

        /// <summary>
        /// Contact display of the account
        /// default: the name
        /// if null: the account has not been initiated
        /// </summary>
        [JsonProperty("civilityPreference")]
        public bool? CivilityPreference { get; set; }
        #endregion
        #region Scheduling checkin

        /// <summary>
        /// 1st Checkin Duration in Working Days
        /// </summary>
        [JsonProperty("firstCheckinDuration")]
        public int FirstCheckinDuration { get; set; }

        /// <summary>
        /// 2nd Checkin Duration in Working Days
        /// </summary>
        [JsonProperty("secondCheckinDuration")]
        public int SecondCheckinDuration { get; set; }

        /// <summary>
        /// 1st Checkin Lead Duration in Working Days
        /// </summary>
        [JsonProperty("firstCheckinLeadDuration")]
        public int FirstCheckinLeadDuration { get; set; }

        /// <summary>
        /// 2nd Checkin Lead Duration in Working Days
        /// </summary>
        [JsonProperty("secondCheckinLeadDuration")]
        public int SecondCheckinLeadDuration { get; set; }       

        /// <summary>
        /// 1st Checkin Prospect Duration in Working Days
        /// </summary>
        [JsonProperty("firstCheckinProspectDuration")]
        public int FirstCheckinProspectDuration { get; set; }

        /// <summary>
        /// 2nd Checkin Prospect Duration in Working Days
        /// </summary>
        [JsonProperty("secondCheckinProspectDuration")]
        public int SecondCheckinProspectDuration { get; set; }

        /// <summary>
        /// 1st Checkin Client Duration in Working Days
        /// </summary>
        [JsonProperty("firstCheckinClientDuration")]
        public int FirstCheckinClientDuration { get; set; }

        /// <summary>
        /// 2nd Checkin Client Duration in Working Days
        /// </summary>
        [JsonProperty("secondCheckinClientDuration")]
        public int SecondCheckinClientDuration { get; set; }

        /// <summary>
        /// 1st Checkin Other Duration in Working Days
        /// </summary>
        [JsonProperty("firstCheckinOtherDuration")]
        public int FirstCheckinOtherDuration { get; set; }

        /// <summary>
        ///  2nd Checkin Other Duration in Working Days
        /// </summary>
        [JsonProperty("secondCheckinOtherDuration")]
        public int SecondCheckinOtherDuration { get; set; }
        #endregion
        #region Allow Sequence Day
        /// <summary>
        /// Value of the checkbox to allow checkin on Monday
        /// first case: monday => undone by default
        /// second case: monday => done by default
        /// </summary>
        [JsonProperty("allowSequenceMonday")]
        public bool? AllowSequenceMonday { get; set; }

        /// <summary>
        /// Value of the checkbox to allow checkin on Tuesday
        /// first case: tuesday => undone by default
        /// second case: tuesday => done by default
        /// </summary>
        [JsonProperty("allowSequenceTuesday")]
        public bool? AllowSequenceTuesday { get; set; }

        /// <summary>
        /// Value of the checkbox to allow checkin on Wednesday
        /// first case: wednesday => undone by default
        /// second case: wednesday => done by default
        /// </summary>
        [JsonProperty("allowSequenceWednesday")]
        public bool? AllowSequenceWednesday { get; set; }

        /// <summary>
        /// Value of the checkbox to allow checkin on Thursday
        /// first case: thursday => undone by default
        /// second case: thursday => done by default
        /// </summary>
        [JsonProperty("allowSequenceThursday")]
        public bool? AllowSequenceThursday { get; set; }

        /// <summary>
        /// Value of the checkbox to allow checkin on Friday
        /// first case: friday => undone by default
        /// second case: friday => done by default
        /// </summary>
        [JsonProperty("allowSequenceFriday")]
        public bool? AllowSequenceFriday { get; set; }

        /// <summary>
        /// Value of the checkbox to allow checkin on Saturday
        /// first case: saturday => undone by default
        /// second case: saturday => done by default
        /// </summary>
        [JsonProperty("allowSequenceSaturday")]
        public bool? AllowSequenceSaturday { get; set; }

        /// <summary>
        /// Value of the checkbox to allow checkin on Sunday
        /// first case: sunday => undone by default
        /// second case: sunday => done by default
        /// </summary>
        [JsonProperty("allowSequenceSunday")]
        public bool? AllowSequenceSunday { get; set; }
        #endregion

        #endregion
    }

    /// <summary>
    /// Accepted values for Account.DisplayPreference. Inside Account that simple name resolves to
    /// the string property, not to this class, so there the class must be written with its
    /// namespace.
    /// </summary>
    public static class DisplayPreference
    {
        /// <summary>
        /// Values are compared as ordinary strings, so case and spelling must match what the server
        /// sends exactly.
        /// </summary>
        public static string BtoB = "BtoB";
        /// <summary>
        /// The combined value keeps a slash, "BtoB/BtoC", unlike the member name.
        /// </summary>
        public static string BtoBBtoC = "BtoB/BtoC";
        public static string BtoC = "BtoC";
    }
}
