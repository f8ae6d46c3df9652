/*
 * Plain data holder for a monitor's detail view. It doesn't derive from BaseViewModel, so setting
 * a property notifies no bindings.
 */
using Welriza.PRINETRA.Entities.Models;
using System.Collections.Generic;

namespace Welriza.PRINETRA.WPF.ViewModels
{
    public class MonitorDetailViewModel
    {
        #region Properties

        public List<Step> StepResults { get; set; }
        public string MonitorName { get; set; }
        public string AdditionalInfo { get; set; }
        public string Message { get; set; }
        public string ImagePath { get; set; }

        #endregion
    }
}
