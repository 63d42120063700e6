/*
 * Keeps a bindable caution flag in step with an analog sensor: each value change is moved to the
 * main thread, where the flag becomes true only if the sensor reports caution and visual warnings
 * are enabled in settings.
 */
using System;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using MvvmCross.WeakSubscription;
using Xamarin.Essentials;

namespace selmelia.Core.ViewModels.ThresholdViewModels
{
	public abstract class CautionViewModel : BaseViewModel
	{
		private bool _isCaution;
		/// <summary>
		/// Holds the weak subscription token so the handler stays registered.
		/// </summary>
		private IDisposable _sensorRawValueChangedSubscription;

		protected CautionViewModel(IAnalogInstrumentSensor sensor)
		{
			Sensor = sensor;
			_sensorRawValueChangedSubscription = Sensor.WeakSubscribe(nameof(Sensor.ValueChanged), HandleSensorRawValueChanged);
		}

		public IAnalogInstrumentSensor Sensor { get; }

		public bool IsCaution
		{
			get => _isCaution;
			private set => SetProperty(ref _isCaution, value);
		}

		/// <summary>
		/// Overrides should call base, or IsCaution stops updating.
		/// </summary>
		protected virtual void SensorRawValueChanged()
		{
			UpdateCaution();
		}

		private void HandleSensorRawValueChanged(object sender, EventArgs e)
		{
			// Sensor events may arrive off the UI thread, so property notifications are raised on
			// the main thread.
			MainThread.BeginInvokeOnMainThread(SensorRawValueChanged);
		}

		private void UpdateCaution()
		{
			IsCaution = Sensor.IsCaution && Core.Helpers.Settings.VisualWarning;
		}

		protected bool Equals(CautionViewModel other)
		{
			return Equals(Sensor?.SensorId, other.Sensor?.SensorId) && Equals(Sensor?.SensorType, other.Sensor?.SensorType);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Exact runtime type must match, so different subclasses on one sensor are unequal.
			if (obj.GetType() != this.GetType()) return false;
			return Equals((CautionViewModel) obj);
		}
	}
}
