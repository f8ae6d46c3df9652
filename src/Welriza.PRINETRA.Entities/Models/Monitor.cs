/*
 * Defines the monitor model with its status colours, unit and result list. The image path is the
 * one property that raises a change notification, and it does so only when set through
 * SetImagePath.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace Welriza.PRINETRA.Entities.Models
{
    public enum MonitorStatus
    {
        Green = 1,
        Yellow = 2,
        Red = 3,
        Black = 4,
        Grey = 5,
        Blue = 6,
        /// <summary>
        /// The descriptive names alias the colour values, so OnTime is Green (1) and the two
        /// compare equal.
        /// </summary>
        OnTime = Green,
        Poor = Yellow,
        FailedChecking = Red,
        NotChecked = Black,
        OutOfDate = Grey,
        SeemsNotFunctional = Blue
    }

    public class UnitEntity
    {

		public int Id { get; set; }

		public string Value { get; set; }

	}

    public class Monitor : INotifyPropertyChanged
    {
		public int id { get; set; }

		public string name { get; set; }

		public string readableName { get; set; }

		public string imagePath { get; set; }

		public string totalResponseTime { get; set; }

		public int threshold { get; set; }

		public List<Result> results { get; set; }

		public bool ShowMessage { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		public MonitorStatus monitorStatus { get; set; }

		public UnitEntity unitEntity { get; set; }

		protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public void SetImagePath(string imagePath)
		{
			// Assigning the property directly raises nothing, so bindings on imagePath refresh
			// only through this method.
			this.imagePath = imagePath;
			this.OnPropertyChanged("imagePath");
		}
	}
}
