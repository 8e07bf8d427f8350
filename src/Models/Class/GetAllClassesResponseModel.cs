/*
 * Holds the list of classes returned with a message. Each class is a BindableObject, but only
 * startDate raises a change notification. readableTeacherName gives display text that falls back
 * to a fixed placeholder when no teacher name is set.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace RallaTec.Models.Class
{
    public class GetAllClassesResponseModel
    {
        public string message { get; set; }
        public List<ClassModel> data { get; set; }
    }
    public class ClassModel : BindableObject 
    {
        public string id { get; set; }
        public string name { get; set; }
        public string code { get; set; }
        public int? numberOfStudent { get; set; }
        private DateTime _startDate;
        /// <summary>
        /// Not nullable, unlike endDate, so a class without a start date holds DateTime.MinValue.
        /// </summary>
        public DateTime startDate 
        {
            get => _startDate;
            set
            {
                if (_startDate!=value)
                {
                    _startDate = value;
                    OnPropertyChanged("startDate");
                }
            }
        }
        public DateTime? endDate { get; set; }
        public string teacherName { get; set; }
        /// <summary>
        /// Computed on each read and raises no notification, so a bound label does not refresh by
        /// itself when teacherName changes.
        /// </summary>
        public string readableTeacherName 
        { 
            get
            {
                // Both null and an empty string take the placeholder; a name of only spaces is
                // returned as it is.
                if (!string.IsNullOrEmpty(teacherName))
                {
                    return teacherName;
                }
                else
                {
                    return "(Teacher not set)";
                }
            }
        }
        public string teacherId { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdDate { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedDate { get; set; }        
    }
}
