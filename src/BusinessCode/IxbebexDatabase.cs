/*
 * Stores LocalAssessmentModel rows in a local SQLite database reached through the platform's
 * ISQLite service. The constructor opens the connection and ensures the table exists, and each
 * other method is a single insert, update, delete or query on that table.
 */
using RallaTec.Interfaces;
using RallaTec.Models.Sqlite;
using Microsoft.AppCenter.Crashes;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace RallaTec.BusinessCode
{
    public class IxbebexDatabase
    {
        SQLiteConnection _sqlconnection;

        public IxbebexDatabase()
        {
            _sqlconnection = DependencyService.Get<ISQLite>().GetConnection();
            // A failure while creating the table is reported to App Center and swallowed, so
            // construction still succeeds and later calls may then fail.
            try
            {
                _sqlconnection.CreateTable<LocalAssessmentModel>();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        public void AddLocalAssessment(LocalAssessmentModel localAssessment)
        {
            _sqlconnection.Insert(localAssessment);
        }

        public void UpdateLocalAssessment(LocalAssessmentModel localAssessment)
        {
            _sqlconnection.Update(localAssessment);
        }

        public void DeleteLocalAssessment(int id)
        {
            _sqlconnection.Delete<LocalAssessmentModel>(id);
        }

        public IEnumerable<LocalAssessmentModel> GetLocalAssessments()
        {
            return (from t in _sqlconnection.Table<LocalAssessmentModel>()
                    select t).ToList();
        }

        public LocalAssessmentModel GetLocalAssessmentById(int id)
        {
            // Returns null when no row has that id.
            return _sqlconnection.Table<LocalAssessmentModel>().FirstOrDefault(t => t.Id == id);
        }
    }
}
