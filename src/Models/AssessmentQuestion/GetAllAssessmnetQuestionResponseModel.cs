/*
 * Holds the reply to a request for an assessment's questions: a message string and a list of
 * question records. Each record carries the question text and its numbering, background image
 * fields, the answer and student answer strings, a student drawing string, and creator and updater
 * fields.
 */
using System;
using System.Collections.Generic;

namespace RallaTec.Models.AssessmentQuestion
{
    public class GetAllAssessmnetQuestionResponseModel
    {
        public string message { get; set; }
        public List<ExamQuestion> data { get; set; }
    }
    /// <summary>
    /// One question record. Every field except the two audit dates is a string, including
    /// questionNumber. The dates are nullable, so an absent value stays null rather than becoming
    /// DateTime.MinValue.
    /// </summary>
    public class ExamQuestion
    {
        public string id { get; set; }        //id
        public string assessmentID { get; set; }
        public string questionType { get; set; }
        public string question { get; set; }
        public string questionNumber { get; set; }
        public string questionWithNumber { get; set; }
        public string backgroundImageUrl { get; set; }
        public string backgroundImage { get; set; }
        public string backgroundImageType { get; set; }
        public string answerJson { get; set; }
        public string studentAnswerJson { get; set; }
        public string studentDrawing { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdDate { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedDate { get; set; }       
    }
}
