// Stand-in for RallaTec's web service: the in-memory store behind the endpoints in Program.cs, its
// JSON helpers and the bearer tokens it issues. Nothing is kept across restarts.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace RallaTec.Server;

/// <summary>An error answered as a non-2xx status with {"message": ...}.</summary>
public sealed class ApiError(int status, string message) : Exception(message)
{
    public int Status { get; } = status;
}

/// <summary>
/// One entity's rows, kept as JSON objects under the C# property names the app uses. Stored fields
/// come in from requests (merged, read case-insensitively) and go out unless hidden; derived fields
/// are only computed on the way out.
/// </summary>
public sealed class Table(string[] stored, string[]? hidden = null, Action<JsonObject, JsonObject>? derive = null,
    Dictionary<string, Func<JsonNode>>? defaults = null)
{
    // An empty file or a status of 0 keeps what is stored.
    static readonly HashSet<string> KeepOnEmpty = ["assessmentFile", "assessmentStatus"];

    public List<JsonObject> Rows { get; } = [];

    public JsonObject? Find(string? id) => id == null ? null : Rows.FirstOrDefault(r => Json.Same(r["id"], id));

    public JsonObject? Find(JsonNode? id) => Find(Json.Str(id));

    public JsonObject Need(string? id, string what) => Find(id) ?? throw new ApiError(404, $"No {what} has the id '{id}'");

    public JsonObject Need(JsonNode? id, string what) => Need(Json.Str(id), what);

    /// <summary>Adds a row with the body's id (when kept and given) or a new GUID.</summary>
    public JsonObject Insert(JsonObject body, bool keepId, params string[] except)
    {
        var id = keepId ? Json.Str(Json.Get(body, "id")) : null;
        if (string.IsNullOrEmpty(id))
        {
            id = Guid.NewGuid().ToString();
        }
        else if (Find(id) != null)
        {
            throw new ApiError(409, $"The id '{id}' is taken");
        }
        var row = new JsonObject { ["id"] = id, ["createdDate"] = Json.Now() };
        Merge(row, body, except);
        foreach (var (key, value) in defaults ?? [])
        {
            row[key] ??= value();
        }
        Rows.Add(row);
        return row;
    }

    /// <summary>Copies the body's non-null stored fields onto the row, but the id and the excepted ones.</summary>
    public JsonObject Merge(JsonObject row, JsonObject body, params string[] except)
    {
        foreach (var field in stored.Where(f => f != "id" && !except.Contains(f)))
        {
            if (Json.Get(body, field) is { } value && !(KeepOnEmpty.Contains(field) && Json.Str(value) is "" or "0"))
            {
                row[field] = value.DeepClone();
            }
        }
        return row;
    }

    public JsonObject Out(JsonObject row)
    {
        var result = new JsonObject();
        foreach (var field in stored.Except(hidden ?? []))
        {
            result[field] = row[field]?.DeepClone();
        }
        derive?.Invoke(row, result);
        return result;
    }

    public JsonArray List(Func<JsonObject, bool>? where = null) =>
        new(Rows.Where(where ?? (_ => true)).Select(r => (JsonNode)Out(r)).ToArray());
}

public static class Json
{
    public static readonly JsonSerializerOptions Options =
        new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>The value under a key, matched case-insensitively.</summary>
    public static JsonNode? Get(JsonObject body, string key) =>
        body.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase)).Value;

    /// <summary>The first non-null value under any of the keys.</summary>
    public static JsonNode? Get(JsonObject body, params string[] keys) =>
        keys.Select(k => Get(body, k)).FirstOrDefault(v => v != null);

    public static string? Str(JsonNode? node) => node switch
    {
        null => null,
        JsonValue v when v.GetValueKind() == JsonValueKind.String => v.GetValue<string>(),
        _ => node.ToJsonString(),
    };

    public static int Int(JsonNode? node) =>
        node is JsonValue v && v.TryGetValue(out int i) ? i : int.TryParse(Str(node), out var j) ? j : 0;

    /// <summary>Ids and codes compare case-insensitively; null matches nothing.</summary>
    public static bool Same(JsonNode? a, string? b) => Str(a) is { } s && string.Equals(s, b, StringComparison.OrdinalIgnoreCase);

    public static bool Same(JsonNode? a, JsonNode? b) => Same(a, Str(b));

    public static string? Key(JsonNode? id) => Str(id)?.ToLowerInvariant();

    public static string Now() => DateTime.UtcNow.ToString("o");

    public static JsonObject Msg(string message, JsonNode? data = null)
    {
        var result = new JsonObject { ["message"] = message };
        if (data != null)
        {
            result["data"] = data;
        }
        return result;
    }
}

/// <summary>HS256 JWTs signed with a key made when the store is.</summary>
public sealed class Tokens
{
    readonly byte[] key = RandomNumberGenerator.GetBytes(32);

    public string Issue(string? subject, string role)
    {
        var header = Encode("""{"alg":"HS256","typ":"JWT"}""");
        var payload = Encode(new JsonObject
        {
            ["sub"] = subject,
            ["role"] = role,
            ["exp"] = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds(),
        }.ToJsonString());
        return $"{header}.{payload}.{Sign(header + "." + payload)}";
    }

    public bool IsValid(string token)
    {
        var parts = token.Split('.');
        try
        {
            return parts.Length == 3
                && CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(parts[2]), Encoding.ASCII.GetBytes(Sign(parts[0] + "." + parts[1])))
                && JsonNode.Parse(System.Buffers.Text.Base64Url.DecodeFromChars(parts[1]))?["exp"]?.GetValue<long>() > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
        catch (Exception e) when (e is FormatException or JsonException or InvalidOperationException)
        {
            return false;
        }
    }

    static string Encode(string text) => System.Buffers.Text.Base64Url.EncodeToString(Encoding.UTF8.GetBytes(text));

    string Sign(string data) => System.Buffers.Text.Base64Url.EncodeToString(HMACSHA256.HashData(key, Encoding.ASCII.GetBytes(data)));
}

/// <summary>
/// Every entity of the app, seeded with the teachers of seed.json. Relations: teacher 1-* class,
/// class 1-* student and assessment, assessment 1-* question, one StudentAssessment per student and
/// assessment of its class, one answer per student and question.
/// </summary>
public sealed class Store
{
    public const string SelfCreated = "Self Created";

    public Tokens Tokens { get; } = new();

    public Table Teachers { get; }
    public Table Classes { get; }
    public Table Students { get; }
    public Table Assessments { get; }
    public Table Questions { get; }
    public Table StudentAssessments { get; }
    public Table Answers { get; }

    int lastAnswerId;

    public Store(string seedPath)
    {
        static JsonNode? Copy(JsonNode? node) => node?.DeepClone();

        Teachers = new(["id", "name", "className", "classId", "profilePic", "details", "note", "dob", "address", "joinDate",
            "email", "username", "password", "userRole", "isActive", "createdBy", "createdDate", "updatedBy", "updatedDate", "activationId"],
            defaults: new() { ["isActive"] = () => true });
        Classes = new(["id", "name", "code", "startDate", "endDate", "teacherId", "createdBy", "createdDate", "updatedBy", "updatedDate"],
            derive: (row, o) =>
            {
                o["teacherName"] = Copy(Teachers.Find(row["teacherId"])?["name"]);
                // Students is set below, before any request can read it.
                o["numberOfStudent"] = Students!.Rows.Count(s => Json.Same(s["classId"], row["id"]));
            },
            defaults: new() { ["startDate"] = () => Json.Now() });
        Students = new(["id", "name", "classId", "profilePic", "detail", "dob", "note", "joinDate", "address", "email",
            "username", "password", "userRole", "isActive", "createdBy", "createdDate", "updatedBy", "updatedDate",
            "studentDeviceId", "studentDeviceType", "studentDeviceToken"],
            derive: (row, o) =>
            {
                o["className"] = Copy(Classes.Find(row["classId"])?["name"]);
                o["userId"] = Copy(row["id"]);
            },
            defaults: new() { ["isActive"] = () => true });
        Assessments = new(["id", "name", "classId", "assessmentFile", "assessmentFileName", "createdBy", "createdByTeacherId",
            "createdDate", "updatedBy", "updatedDate", "examType", "totalMarks", "startDate", "endDate"],
            hidden: ["assessmentFile"],
            derive: (row, o) => o["className"] = Copy(Classes.Find(row["classId"])?["name"]),
            defaults: new() { ["totalMarks"] = () => 0 });
        Questions = new(["id", "assessmentID", "questionType", "question", "questionNumber", "questionWithNumber",
            "backgroundImageUrl", "backgroundImage", "backgroundImageType", "answerJson", "studentAnswerJson", "studentDrawing",
            "createdBy", "createdDate", "updatedBy", "updatedDate"],
            hidden: ["backgroundImage"]);
        StudentAssessments = new(["id", "studentId", "assesmentId", "obtainedMarks", "isScrorePending", "assessmentFile",
            "assessmentFileName", "assessmentStatus", "timeAway", "createdBy", "createdDate", "updatedBy", "updatedDate"],
            hidden: ["assessmentFile"],
            derive: (row, o) =>
            {
                var assessment = Assessments.Find(row["assesmentId"]);
                o["studentName"] = Copy(Students.Find(row["studentId"])?["name"]);
                o["userId"] = Copy(row["studentId"]);
                o["classId"] = Copy(assessment?["classId"]);
                o["className"] = Copy(Classes.Find(assessment?["classId"])?["name"]);
                o["assessmentName"] = Copy(assessment?["name"]);
                o["assessmentFileName"] ??= Copy(assessment?["assessmentFileName"]);
                o["startDate"] = Copy(assessment?["startDate"]);
                o["endDate"] = Copy(assessment?["endDate"]);
                o["totalMarks"] = Json.Int(assessment?["totalMarks"]);
                o["examType"] = Copy(assessment?["examType"]);
            });
        Answers = new(["Id", "StudentID", "AssessmentID", "QuestionID", "StudentAnswerJson", "StudentDrawing", "Mark",
            "SubmittedTime", "CreatedDate", "UpdatedDate"],
            derive: (row, o) =>
            {
                var question = Questions.Find(row["QuestionID"]);
                o["QuestionType"] = Copy(question?["questionType"]);
                o["Question"] = Copy(question?["question"]);
                o["AnswerJson"] = Copy(question?["answerJson"]);
                o["BackgroundImageUrl"] = Copy(question?["backgroundImageUrl"]);
            });

        var seed = JsonNode.Parse(File.ReadAllText(seedPath))?.AsObject() ?? throw new InvalidDataException(seedPath);
        foreach (var teacher in seed["teachers"]?.AsArray() ?? [])
        {
            Teachers.Rows.Add(teacher!.DeepClone().AsObject());
        }
    }

    /// <summary>An assessment's questions in the order they were added.</summary>
    public IEnumerable<JsonObject> QuestionsOf(string? assessmentId) =>
        Questions.Rows.Where(q => Json.Same(q["assessmentID"], assessmentId)).OrderBy(q => Json.Str(q["createdDate"]), StringComparer.Ordinal);

    /// <summary>The answer of a student to a question, added (mark 0) when there is none.</summary>
    public (JsonObject Row, bool Added) FindOrAddAnswer(string? studentId, string? assessmentId, string? questionId)
    {
        var row = Answers.Rows.FirstOrDefault(a => Json.Same(a["StudentID"], studentId) && Json.Same(a["QuestionID"], questionId));
        if (row != null)
        {
            return (row, false);
        }
        row = new JsonObject
        {
            ["Id"] = ++lastAnswerId,
            ["StudentID"] = studentId,
            ["AssessmentID"] = assessmentId,
            ["QuestionID"] = questionId,
            ["Mark"] = 0,
            ["SubmittedTime"] = Json.Now(),
            ["CreatedDate"] = Json.Now(),
        };
        Answers.Rows.Add(row);
        return (row, true);
    }

    /// <summary>
    /// Brings the relations back in step after a change: removes what hangs on a removed parent and
    /// gives each student a new StudentAssessment for every assessment of its class that it lacks.
    /// </summary>
    public void Sync()
    {
        Students.Rows.RemoveAll(s => Classes.Find(s["classId"]) == null);
        Assessments.Rows.RemoveAll(a => Classes.Find(a["classId"]) == null);
        Questions.Rows.RemoveAll(q => Assessments.Find(q["assessmentID"]) == null);

        var pairs = (from s in Students.Rows
                     from a in Assessments.Rows
                     where Json.Same(s["classId"], a["classId"])
                     select (Student: Json.Key(s["id"]), Assessment: Json.Key(a["id"]))).ToList();
        var seen = new HashSet<(string?, string?)>();
        StudentAssessments.Rows.RemoveAll(r => !pairs.Contains((Json.Key(r["studentId"]), Json.Key(r["assesmentId"])))
            || !seen.Add((Json.Key(r["studentId"]), Json.Key(r["assesmentId"]))));
        foreach (var (student, assessment) in pairs.Where(p => !seen.Contains(p)))
        {
            StudentAssessments.Rows.Add(new JsonObject
            {
                ["id"] = Guid.NewGuid().ToString(),
                ["studentId"] = student,
                ["assesmentId"] = assessment,
                ["isScrorePending"] = true,
                ["assessmentStatus"] = 1,
                ["timeAway"] = 0,
                ["createdDate"] = Json.Now(),
            });
        }
        Answers.Rows.RemoveAll(a => !pairs.Contains((Json.Key(a["StudentID"]), Json.Key(a["AssessmentID"])))
            || Questions.Find(a["QuestionID"]) == null);
    }
}
