/*
 * Keeps one text answer for one question of one response in the shared SurveyConfigState.
 * UpdateState looks up an existing answer by question and response IDs, adds a new one if none is
 * found, and otherwise overwrites its value and hands it back through UpdateAnswer. It then logs
 * all stored answers to the browser console.
 */
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace RateMyService.Pages
{
    public partial class SingleSentence :ComponentBase
    {
        [Parameter]
        public string Description { get; set; }

        [Parameter]
        public Guid ResponseID { get; set; }

        [Parameter]
        public Guid QuestionId { get; set; }

        [Inject]
        IJSRuntime jsRuntime { get; set; }
        [Inject]

        private SurveyConfigState StateContainer { get; set; }

        /// <summary>
        /// Starts empty, so calling UpdateState before any input stores an empty answer rather than
        /// null.
        /// </summary>
        public string answerValue { get; set; } = "";

        public async Task UpdateState()
        { 

            // If duplicates exist for the same pair, only the first one found is updated.
            var ansToUpdate = StateContainer.GetAnswers().Where(a => a.QuestionID == this.QuestionId && a.ResponseID == this.ResponseID).FirstOrDefault();

            if (ansToUpdate == null)
            {
                StateContainer.AddAnswer(new Answer
                {
                    AnswerValue = answerValue,
                    QuestionID = this.QuestionId,
                    ResponseID = this.ResponseID
                });
            }
            else
            {
                Console.WriteLine(ansToUpdate.AnswerValue);
                ansToUpdate.AnswerValue = this.answerValue;
                StateContainer.UpdateAnswer(ansToUpdate);
            }

            
            await jsRuntime.InvokeAsync<string>("console.log", StateContainer.GetAnswers());
        }

    }
}
