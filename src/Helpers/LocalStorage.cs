/*
 * Stores each property's value in Application.Current.Properties under a key equal to the
 * property's own name, which CallerMemberName supplies to Get and Set. Every property is a plain
 * string, so flags and times such as GeneralIsLogin or GeneralExamEndTime are kept as text and
 * parsed by their readers. Application.Current must already exist before any of these properties
 * is read or set.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace RallaTec.Helpers
{
    /// <summary>
    /// Session and exam values kept in Application.Current.Properties, so they survive a restart.
    /// A value never set reads as an empty string.
    /// </summary>
    public static class LocalStorage
    {
        public static string GeneralAuthorizationToken { get => Get(); set => Set(value); }
        public static string GeneralUserRole { get => Get(); set => Set(value); }
        public static string GeneralUserId { get => Get(); set => Set(value); }
        public static string GeneralTeacherId { get => Get(); set => Set(value); }
        public static string GeneralStudentId { get => Get(); set => Set(value); }
        public static string GeneralRealName { get => Get(); set => Set(value); }
        public static string GeneralIsLogin { get => Get(); set => Set(value); }
        public static string GeneralFirebaseToken { get => Get(); set => Set(value); }
        public static string GeneralCurrentTimeAway { get => Get(); set => Set(value); }
        public static string GeneralTotalTimeAway { get => Get(); set => Set(value); }
        public static string GeneralPreviousTime { get => Get(); set => Set(value); }
        public static string GeneralIsAssesmentStarted { get => Get(); set => Set(value); }
        public static string GeneralIsExamStarted { get => Get(); set => Set(value); }
        public static string GeneralExamEndTime { get => Get(); set => Set(value); }
        public static string GeneralAssessmentId { get => Get(); set => Set(value); }
        public static string GeneralPDFPath { get => Get(); set => Set(value); }

        /// <summary>
        /// The getter of GeneralUserId reads the key "GeneralUserId", so renaming a property leaves
        /// its stored value behind under the old key.
        /// </summary>
        static string Get([CallerMemberName] string key = null)
        {
            // A missing key and a stored value that is not a string both read as an empty string.
            return Application.Current.Properties.TryGetValue(key, out object value) ? value as string ?? string.Empty : string.Empty;
        }

        static void Set(string value, [CallerMemberName] string key = null)
        {
            // Setting null stores null, which then reads back as an empty string.
            Application.Current.Properties[key] = value;
            // The save to disk is started but not awaited, so the new value is readable from
            // memory at once while the write finishes later.
            Application.Current.SavePropertiesAsync();
        }
    }
}
