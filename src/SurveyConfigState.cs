namespace RateMyService;

/// <summary>
/// The answers given on the open survey, shared by the question components and the pages that
/// post or show them.
/// </summary>
public class SurveyConfigState
{
    private readonly List<Answer> answers = new();

    public event Action? OnChange;

    public List<Answer> GetAnswers() => answers;

    public void AddAnswer(Answer answer)
    {
        answers.Add(answer);
        OnChange?.Invoke();
    }

    public void UpdateAnswer(Answer answer)
    {
        answers.First(a => a.QuestionID == answer.QuestionID && a.ResponseID == answer.ResponseID).AnswerValue = answer.AnswerValue;
        OnChange?.Invoke();
    }
}
