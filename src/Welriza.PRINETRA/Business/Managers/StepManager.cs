/*
 * Fetches the steps of one result and, when a unit name is given, fills each step's display text
 * from its response time. The async variant only runs GetSteps on the thread pool.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Welriza.PRINETRA.Business.Helpers;
using Welriza.PRINETRA.Entities.Models;
using Welriza.PRINETRA.Entities.Response;

namespace Welriza.PRINETRA.Business.Managers
{
    public class StepManager
    {
        public static Task<GenericResponse<List<Step>>> GetStepsAsync(int resultId, string unitEntity = null)
        {
            return Task.Run(() =>
            {
                return GetSteps(resultId, unitEntity);
            });
        }
        public static GenericResponse<List<Step>> GetSteps(int resultId, string unitEntity = null)
        {
            var response = ServiceCaller.CallService<List<Step>>($"steps?resultid={resultId}", null, HttpMethod.Get, UserAccount.AccessToken);
            // Without a unit, or when the call returned no data, responseTimeStr is left as
            // received.
            if (unitEntity != null && response.Data != null)
            {
                foreach (var step in response.Data)
                {
                    // A response time of -1 gets a fixed placeholder text instead of a number;
                    // otherwise 420 with the unit ms becomes 420 ms.
                    if (step.responseTime == -1)
                    {
                        step.responseTimeStr = "(Svarstid saknas)";
                    }
                    else
                    {
                        step.responseTimeStr = step.responseTime + " " + unitEntity;
                    }
                }
            }
            return response;
        }
    }
}
