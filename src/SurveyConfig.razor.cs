/*
 * Holds a survey's basic details as parameters and routes the user onward when the survey is
 * opened.
 */
using Microsoft.AspNetCore.Components;

namespace RateMyService.Pages
{
    [Route("/survey")]
    public partial class SurveyConfig: ComponentBase
    {
        /// <summary>
        /// This class is a blazor comoponent which displays the basic details of the Survey
        /// </summary>
        /// 
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Parameter]
        public Guid SurveyID { get; set; }
        [Parameter]
        public string name { get; set; }
        [Parameter]
        public string description { get; set; }

        [Parameter]
        public DateTime StartDate { get; set; }

        [Parameter]
        public DateTime EndDate { get; set; }

        [Parameter]
        public DateTime CreationTime { get; set; }

        [Parameter]
        public string Status { get; set; }

        [Parameter]
        public int Type { get; set; }


        [Parameter]
        public string User { get; set; }

        [Parameter]
        public Guid? AgentId { get; set; }

        private void NavigateToViewSurvey()
        {
            // The comparison is exact and case-sensitive, so a null User or any other value goes
            // to the preview page.
            if(User != "consultant")
            {
                // The two false arguments are forceLoad and replace, so this navigates inside the
                // app and adds a history entry.
                Navigation.NavigateTo("/surveyUpdate/"+this.SurveyID.ToString()+"/Preview",false,false);
            }
            else
            {
                // When AgentId is null, its ToString gives an empty string, which produces a path
                // ending in a slash after the survey ID.
                Navigation.NavigateTo("/dispatchLink/" + this.SurveyID.ToString() + "/"+ this.AgentId.ToString(), false, false);
            }
            
        }

    }
}
