// Stand-in for RallaTec's web service, which cannot be had here: every endpoint that
// src/BusinessCode/BuisnessCode.cs calls, plus the question image URL, under /api, as
// shared/api-contract.md describes. In-memory, seeded from seed.json beside the assembly.
//   dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
// In-process: var app = ServerApp.Create(["--urls", "http://127.0.0.1:0"]); await app.StartAsync();
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.StaticFiles;
using RallaTec.Server;
using static RallaTec.Server.Json;

await ServerApp.Create(args).RunAsync();

namespace RallaTec.Server
{
    public static class ServerApp
    {
        static readonly HashSet<string> Anonymous =
            ["/api/account/login", "/api/account/student-login", "/api/account/forgotpassword", "/api/assessment/questionbackgroundimage",
                "/api/account/profilepicture"];

        /// <summary>Builds the server over a new store; start it with StartAsync or RunAsync.</summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();
            var store = new Store(SeedPath());

            app.Use(async (context, next) =>
            {
                var path = context.Request.Path.Value?.TrimEnd('/').ToLowerInvariant() ?? "";
                var header = context.Request.Headers.Authorization.ToString();
                if (Anonymous.Contains(path)
                    || header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && store.Tokens.IsValid(header[7..].Trim()))
                {
                    await next(context);
                    return;
                }
                await Reply(Msg("A valid bearer token is required"), 401).ExecuteAsync(context);
            });
            app.MapFallback(() => Reply(Msg("No such endpoint"), 404));

            var api = app.MapGroup("/api");
            void OnGet(string path, Func<HttpRequest, object?> handler) =>
                api.MapGet(path, (HttpContext context) => Run(context, store, false, (request, _) => handler(request)));
            void OnPost(string path, Func<HttpRequest, JsonObject, object?> handler) =>
                api.MapPost(path, (HttpContext context) => Run(context, store, true, handler));
            static string Query(HttpRequest request, string name) => request.Query[name].ToString();

            // Account
            OnPost("/Account/Login", (_, body) =>
            {
                var login = Str(Get(body, "email"));
                var password = Str(Get(body, "password"));
                bool Matches(JsonObject user) => !string.IsNullOrEmpty(login) && password != null
                    && (Same(user["email"], login) || Same(user["username"], login)) && Str(user["password"]) == password;
                return store.Teachers.Rows.FirstOrDefault(Matches) is { } teacher ? LoginReply(store, teacher, "T", null)
                    : store.Students.Rows.FirstOrDefault(Matches) is { } student ? LoginReply(store, student, "S", null)
                    : throw new ApiError(401, "Invalid email or password");
            });
            OnPost("/Account/student-login", (_, body) =>
            {
                var code = Str(Get(body, "ClassCode"))?.Trim();
                var name = Str(Get(body, "Name"))?.Trim();
                var schoolClass = store.Classes.Rows.FirstOrDefault(c => Same(c["code"], code))
                    ?? throw new ApiError(404, "No class has this class code");
                var student = store.Students.Rows.FirstOrDefault(s => Same(s["classId"], schoolClass["id"])
                        && string.Equals(Str(s["name"])?.Trim(), name, StringComparison.OrdinalIgnoreCase))
                    ?? throw new ApiError(404, "No student of this name is in the class");
                var open = store.StudentAssessments.Rows.FirstOrDefault(sa => Same(sa["studentId"], student["id"]) && Int(sa["assessmentStatus"]) == 1);
                return LoginReply(store, student, "S", open == null ? null : store.StudentAssessments.Out(open));
            });
            OnGet("/Account/GetProfileDetail", request =>
            {
                var id = Query(request, "userId");
                return Msg("Profile detail", store.Students.Find(id) is { } student ? store.Students.Out(student)
                    : store.Teachers.Out(store.Teachers.Need(id, "user")));
            });
            // A base64 picture in profilePic is kept (beside the row's fields) and profilePic becomes
            // the address that serves it; anything else there keeps the stored address.
            OnPost("/Account/UpdateProfileDetail", (request, body) =>
            {
                var id = Get(body, "id", "userId");
                var table = store.Students.Find(id) != null ? store.Students : store.Teachers;
                var row = table.Merge(table.Need(id, "user"), body, "password", "classId", "profilePic");
                var picture = Str(Get(body, "profilePic"));
                if (!string.IsNullOrEmpty(picture) && Convert.TryFromBase64String(picture, new byte[picture.Length], out _))
                {
                    row["picture"] = picture;
                    row["profilePic"] = $"{request.Scheme}://{request.Host}{request.PathBase}/api/Account/ProfilePicture?userId={Str(row["id"])}&t={DateTime.UtcNow.Ticks}";
                }
                return Msg("Profile updated");
            });
            OnGet("/Account/ProfilePicture", request =>
            {
                var id = Query(request, "userId");
                var picture = Str((store.Students.Find(id) ?? store.Teachers.Find(id))?["picture"]);
                if (string.IsNullOrEmpty(picture))
                {
                    throw new ApiError(404, "The user has no picture");
                }
                var bytes = Convert.FromBase64String(picture);
                return Results.Bytes(bytes, bytes[0] == 0x89 ? "image/png" : "image/jpeg");
            });
            OnPost("/Account/ForgotPassword", (_, _) => Msg("If the address belongs to an account, a reset mail has been sent"));

            // Class
            JsonObject AddClass(JsonObject body)
            {
                var row = store.Classes.Insert(body, true, "code");
                row["code"] = NewCode(store);
                return row;
            }
            OnGet("/Class/GetAllClasses", _ => Msg("Classes", store.Classes.List()));
            OnPost("/Class/AddClasses", (_, body) => Msg("Class added", store.Classes.Out(AddClass(body))));
            OnPost("/Class/UpdateClass", (_, body) => Msg("Class updated", store.Classes.Out(
                store.Classes.Find(Get(body, "id")) is { } row ? store.Classes.Merge(row, body, "code") : AddClass(body))));
            OnPost("/Class/DeleteClassById", (request, _) => Delete(store.Classes, Query(request, "classId"), "Class deleted"));

            // Student
            void CheckClass(JsonObject body, bool required)
            {
                if (Get(body, "classId") is { } id)
                {
                    store.Classes.Need(id, "class");
                }
                else if (required)
                {
                    throw new ApiError(400, "classId is required");
                }
            }
            OnGet("/Student/GetStudents", _ => Msg("Students", store.Students.List()));
            OnGet("/Student/GetStudentByClassId", request =>
                Msg("Students", store.Students.List(s => Same(s["classId"], Query(request, "classId")))));
            OnPost("/Student/AddStudent", (_, body) =>
            {
                CheckClass(body, true);
                return Msg("Student added", store.Students.Out(store.Students.Insert(body, false)));
            });
            OnPost("/Student/UpdateStudent", (_, body) =>
            {
                var row = store.Students.Need(Get(body, "id"), "student");
                CheckClass(body, false);
                return Msg("Student updated", store.Students.Out(store.Students.Merge(row, body)));
            });
            OnPost("/Student/DeleteStudent", (request, _) => Delete(store.Students, Query(request, "studentId"), "Student deleted"));
            OnPost("/Student/UpdateStudentDeviceToken", (_, body) =>
            {
                var row = store.Students.Need(Get(body, "id"), "student");
                foreach (var field in new[] { "studentDeviceId", "studentDeviceType", "studentDeviceToken" })
                {
                    row[field] = Get(body, field)?.DeepClone();
                }
                return Msg("Device token updated");
            });

            // Teacher
            JsonObject AddTeacher(JsonObject body)
            {
                var row = store.Teachers.Insert(body, true);
                row["username"] = row["email"]?.DeepClone();
                if (string.IsNullOrEmpty(Str(row["password"])))
                {
                    row["password"] = "1234";
                }
                return row;
            }
            OnGet("/Teacher/GetTeachers", _ => Msg("Teachers", store.Teachers.List()));
            OnPost("/Teacher/AddTeacher", (_, body) => Msg("Teacher added", store.Teachers.Out(AddTeacher(body))));
            OnPost("/Teacher/UpdateTeacher", (_, body) => Msg("Teacher updated", store.Teachers.Out(
                store.Teachers.Find(Get(body, "id")) is { } row ? store.Teachers.Merge(row, body) : AddTeacher(body))));
            OnPost("/Teacher/DeleteTeacher", (request, _) =>
            {
                var id = Query(request, "teacherId");
                var reply = Delete(store.Teachers, id, "Teacher deleted");
                foreach (var row in store.Classes.Rows.Where(c => Same(c["teacherId"], id)))
                {
                    row["teacherId"] = null;
                }
                return reply;
            });

            // Assessment
            OnPost("/Assessment/AddAssessment", (_, body) =>
            {
                CheckClass(body, true);
                return Msg("Assessment added", store.Assessments.Out(store.Assessments.Insert(body, true)));
            });
            OnPost("/Assessment/UpdateAssessment", (_, body) =>
            {
                var row = store.Assessments.Need(Get(body, "id"), "assessment");
                CheckClass(body, false);
                return Msg("Assessment updated", store.Assessments.Out(store.Assessments.Merge(row, body)));
            });
            OnGet("/Assessment/GetAllAssessmentByClassId", request =>
                Msg("Assessments", store.Assessments.List(a => Same(a["classId"], Query(request, "classId")))));
            OnPost("/Assessment/DeleteAssessmentById", (request, _) =>
                Delete(store.Assessments, Query(request, "assessmentId"), "Assessment deleted"));
            OnGet("/Assessment/GetAllAssessmentByQuestionId", request =>
                Msg("Questions", new JsonArray(store.QuestionsOf(Query(request, "assessmentId")).Select(q => (JsonNode)store.Questions.Out(q)).ToArray())));
            OnPost("/Assessment/AddAssessmentQuestion", (_, body) => Msg("Question added", SaveQuestion(store, null, body)));
            OnPost("/Assessment/UpdateAssessmentQuestion", (_, body) =>
                Msg("Question updated", SaveQuestion(store, store.Questions.Find(Get(body, "id")), body)));
            OnPost("/Assessment/DeleteAssessmentQuestionById", (request, _) =>
                Delete(store.Questions, Query(request, "questionId"), "Question deleted"));
            OnGet("/Assessment/QuestionBackgroundImage", request =>
            {
                var question = store.Questions.Find(Query(request, "questionId"));
                var image = Str(question?["backgroundImage"]);
                if (string.IsNullOrEmpty(image))
                {
                    throw new ApiError(404, "The question has no image");
                }
                var type = new FileExtensionContentTypeProvider().TryGetContentType("image." + Str(question!["backgroundImageType"])?.TrimStart('.'), out var found)
                    ? found : "application/octet-stream";
                return Results.Bytes(Convert.FromBase64String(image), type);
            });

            // StudentAssessment
            var studentAssessments = store.StudentAssessments;
            OnGet("/StudentAssessment/GetAllStudentAssessment", request =>
                Msg("Student assessments", studentAssessments.List(sa => Same(sa["studentId"], Query(request, "studentId")))));
            OnPost("/StudentAssessment/UpdateStudentAssessment", (_, body) =>
            {
                var row = studentAssessments.Need(Get(body, "id"), "student assessment");
                return Msg("Student assessment updated", studentAssessments.Out(studentAssessments.Merge(row, body)));
            });
            OnGet("/StudentAssessment/GetAssessmentFile", request =>
            {
                var id = Query(request, "id");
                var row = studentAssessments.Find(id);
                var file = Int(row?["assessmentStatus"]) >= 2 ? Str(row?["assessmentFile"]) : null;
                if (string.IsNullOrEmpty(file))
                {
                    file = Str(store.Assessments.Find(row == null ? id : Str(row["assesmentId"]))?["assessmentFile"]);
                }
                return string.IsNullOrEmpty(file) ? throw new ApiError(404, "No file for this assessment") : JsonValue.Create(file);
            });
            OnPost("/StudentAssessment/SubmitAnswer", (_, body) =>
            {
                var studentId = Str(Get(body, "studentId"));
                var assessmentId = Str(Get(body, "assessmentId"));
                var question = store.Questions.Need(Get(body, "assessmentQuestionId", "QuestionID"), "question");
                store.Students.Need(studentId, "student");
                if (!Same(question["assessmentID"], assessmentId))
                {
                    throw new ApiError(400, "The question is not in this assessment");
                }
                var (row, isNew) = store.FindOrAddAnswer(studentId, assessmentId, Str(question["id"]));
                // The teacher's StudentAssessmentAnswer only changes the mark of a stored answer.
                void Take(string field, params string[] keys)
                {
                    if ((isNew || Get(body, "Mark") == null) && Get(body, keys) is { } value)
                    {
                        row[field] = value.DeepClone();
                    }
                }
                Take("StudentAnswerJson", "userAnswer", "StudentAnswerJson");
                Take("StudentDrawing", "drawingAnswer", "StudentDrawing");
                Take("SubmittedTime", "submissionDate", "SubmittedTime");
                if (Get(body, "marks", "Mark") is { } mark)
                {
                    row["Mark"] = Int(mark);
                }
                row["UpdatedDate"] = Now();
                return Msg("Answer saved");
            });
            OnGet("/StudentAssessment/GetStudentAnswers", request =>
            {
                var studentId = Query(request, "studentId");
                return new JsonArray(store.QuestionsOf(Query(request, "assessmentId"))
                    .Select(q => store.Answers.Rows.FirstOrDefault(a => Same(a["QuestionID"], q["id"]) && Same(a["StudentID"], studentId)))
                    .OfType<JsonObject>().Select(a => (JsonNode)store.Answers.Out(a)).ToArray());
            });
            OnPost("/StudentAssessment/SubmitAssessment", (_, body) =>
            {
                var row = studentAssessments.Merge(studentAssessments.Need(Get(body, "id"), "student assessment"), body);
                if (Int(row["assessmentStatus"]) == 3)
                {
                    // An own exam's score is the sum of its answers' marks; a PDF's is the one sent.
                    if (Same(store.Assessments.Find(row["assesmentId"])?["examType"], Store.SelfCreated))
                    {
                        row["obtainedMarks"] = store.Answers.Rows
                            .Where(a => Same(a["StudentID"], row["studentId"]) && Same(a["AssessmentID"], row["assesmentId"]))
                            .Sum(a => Int(a["Mark"])).ToString();
                    }
                    row["isScrorePending"] = false;
                }
                return studentAssessments.Out(row);
            });

            return app;
        }

        static string SeedPath() =>
            new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(ServerApp).Assembly.Location) }
                .Select(dir => Path.Combine(dir ?? "", "seed.json"))
                .FirstOrDefault(File.Exists) ?? throw new FileNotFoundException("seed.json is not beside the server");

        /// <summary>Reads the body, runs the handler under the store's lock, then (for a POST) puts the relations back in step.</summary>
        static async Task Run(HttpContext context, Store store, bool post, Func<HttpRequest, JsonObject, object?> handler)
        {
            IResult reply;
            try
            {
                var body = post ? await ReadBody(context.Request) : new JsonObject();
                lock (store)
                {
                    try
                    {
                        var result = handler(context.Request, body);
                        reply = result as IResult ?? Reply(result as JsonNode);
                    }
                    finally
                    {
                        if (post)
                        {
                            store.Sync();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                reply = Reply(Msg(e.Message), (e as ApiError)?.Status ?? 500);
            }
            await reply.ExecuteAsync(context);
        }

        static async Task<JsonObject> ReadBody(HttpRequest request)
        {
            var text = await new StreamReader(request.Body).ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(text) ? new JsonObject()
                    : JsonNode.Parse(text, null, new JsonDocumentOptions { MaxDepth = 512 }) as JsonObject ?? new JsonObject();
            }
            catch (JsonException)
            {
                throw new ApiError(400, "The body is not JSON");
            }
        }

        static IResult Reply(JsonNode? body, int status = 200) =>
            Results.Text(body?.ToJsonString(Options) ?? "null", "application/json; charset=utf-8", null, status);

        static JsonObject LoginReply(Store store, JsonObject user, string type, JsonObject? studentAssessment)
        {
            var id = Str(user["id"]);
            return new JsonObject
            {
                ["message"] = "Signed in",
                ["access_token"] = store.Tokens.Issue(id, type),
                ["userType"] = type,
                ["userId"] = id,
                ["teacherId"] = type == "T" ? id : "",
                ["studentId"] = type == "S" ? id : "",
                ["realName"] = Str(user["name"]),
                ["studentAssessment"] = studentAssessment,
            };
        }

        static JsonObject Delete(Table table, string id, string message)
        {
            if (table.Rows.RemoveAll(r => Same(r["id"], id)) == 0)
            {
                throw new ApiError(404, $"Nothing has the id '{id}'");
            }
            return Msg(message);
        }

        static string NewCode(Store store)
        {
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            string code;
            do
            {
                code = string.Concat(Enumerable.Range(0, 6).Select(_ => letters[Random.Shared.Next(letters.Length)]));
            }
            while (store.Classes.Rows.Any(c => Same(c["code"], code)));
            return code;
        }

        /// <summary>
        /// Adds (no stored question) or merges a question. createdDate is set once; a base64
        /// backgroundImage replaces the image and its URL, "" removes them, null keeps them.
        /// </summary>
        static JsonObject SaveQuestion(Store store, JsonObject? row, JsonObject body)
        {
            string[] kept = ["createdDate", "backgroundImage", "backgroundImageUrl"];
            var image = Str(Get(body, "backgroundImage"));
            if (!string.IsNullOrEmpty(image) && !Convert.TryFromBase64String(image, new byte[image.Length], out _))
            {
                throw new ApiError(400, "backgroundImage is not base64");
            }
            if (row == null || Get(body, "assessmentID") != null)
            {
                store.Assessments.Need(Get(body, "assessmentID"), "assessment");
            }
            row = row == null ? store.Questions.Insert(body, true, kept) : store.Questions.Merge(row, body, kept);
            if (image != null)
            {
                row["backgroundImage"] = image == "" ? null : image;
                row["backgroundImageUrl"] = image == "" ? null
                    : $"/Assessment/QuestionBackgroundImage?questionId={Str(row["id"])}&t={DateTime.UtcNow.Ticks}";
            }
            return store.Questions.Out(row);
        }
    }
}
