/*
 * Reads and clears the session values kept in LocalStorage. IsTokenExpired reads the exp claim
 * from the middle part of the stored JWT and compares it with the current UTC time.
 * RemoveAllLocalRecord blanks every session and exam value.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RallaTec.Helpers;

namespace RallaTec.Utilities
{
    public static class Utility
    {
        /// <summary>
        /// True when the stored access token (a JWT) has expired; false when it is live or none is
        /// stored.
        /// </summary>
        public static Task<bool> IsTokenExpired()
        {
            var token = LocalStorage.GeneralAuthorizationToken;
            if (string.IsNullOrEmpty(token))
            {
                return Task.FromResult(false);
            }
            // The payload is base64url, so '-' and '_' are mapped back to '+' and '/' for
            // Convert.FromBase64String.
            var payload = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
            // Pads the length to a multiple of four: for a length of 22, 22 % 4 = 2 and (4 - 2) %
            // 4 = 2, so two '=' are added; for 24, none are added.
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            var exp = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["exp"].Value<long>();
            // exp counts seconds since the Unix epoch, and a token whose exp equals the current
            // time counts as expired.
            return Task.FromResult(DateTimeOffset.FromUnixTimeSeconds(exp) <= DateTimeOffset.UtcNow);
        }

        /// <summary>
        /// Clears the session and the exam values.
        /// </summary>
        public static void RemoveAllLocalRecord()
        {
            LocalStorage.GeneralAuthorizationToken = string.Empty;
            LocalStorage.GeneralUserRole = string.Empty;
            LocalStorage.GeneralUserId = string.Empty;
            LocalStorage.GeneralTeacherId = string.Empty;
            LocalStorage.GeneralStudentId = string.Empty;
            LocalStorage.GeneralRealName = string.Empty;
            LocalStorage.GeneralIsLogin = string.Empty;
            LocalStorage.GeneralIsAssesmentStarted = string.Empty;
            LocalStorage.GeneralIsExamStarted = string.Empty;
            LocalStorage.GeneralExamEndTime = string.Empty;
            LocalStorage.GeneralAssessmentId = string.Empty;
            LocalStorage.GeneralPreviousTime = string.Empty;
            // The current time away goes back to "0" rather than to empty.
            LocalStorage.GeneralCurrentTimeAway = "0";
            LocalStorage.GeneralTotalTimeAway = string.Empty;
        }
    }
}
