namespace RateMyService;

public class Answer
{
    public string? AnswerValue { get; set; }
    public Guid QuestionID { get; set; }
    public Guid ResponseID { get; set; }
}
