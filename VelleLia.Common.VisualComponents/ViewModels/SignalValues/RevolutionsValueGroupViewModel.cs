using System;
using System.ComponentModel;
using VelleLia.AdsDiagnostics.Core.Sessions;
using VelleLia.Common.Model.SignalValues.Groups;

namespace VelleLia.Common.VisualComponents.ViewModels.SignalValues
{
	/// <summary>
	/// ViewModel class for revolutions ValueGroup.
	/// </summary>
	public class RevolutionsValueGroupViewModel : BasicValueGroupViewModel<ulong, uint>
	{
		object _customerAlarmLevelEditedValue;
		RevolutionsValueGroup _rvg;
		ulong _offlineManufacturerAlarmLevelValue;
		ulong _offlineCustomerAlarmLevelValue;
		object _manufacturerAlarmLevelEditedValue;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="revolutionsValueGroup">Reference to the revolutions ValueGroup.</param>
		public RevolutionsValueGroupViewModel(RevolutionsValueGroup revolutionsValueGroup) : base(revolutionsValueGroup)
		{
			_rvg = revolutionsValueGroup;
			// Both halves share one handler, so a change to either half refreshes the single
			// 64-bit property.
			CustomerAlarmLevelLow.PropertyChanged += OnCustomerAlarmLevelPropertyChanged;
			CustomerAlarmLevelHigh.PropertyChanged += OnCustomerAlarmLevelPropertyChanged;
			CustomerAlarmLevelLow.Signal.ValueChanged += OnCustomerAlarmLevelSignalChanged;
			CustomerAlarmLevelHigh.Signal.ValueChanged += OnCustomerAlarmLevelSignalChanged;
			ManufacturerAlarmLevelLow.PropertyChanged += OnManufacturerAlarmLevelPropertyChanged;
			ManufacturerAlarmLevelHigh.PropertyChanged += OnManufacturerAlarmLevelPropertyChanged;
			ManufacturerAlarmLevelLow.Signal.ValueChanged += OnManufacturerAlarmLevelSignalChanged;
			ManufacturerAlarmLevelHigh.Signal.ValueChanged += OnManufacturerAlarmLevelSignalChanged;
		}

		/// <summary>
		/// Static offline helper method.
		/// </summary>
		/// <param name="offlineRev">Offline version of revolutions</param>
		/// <returns>New RevolutionsValueGroupViewModel object.</returns>
		public static RevolutionsValueGroupViewModel OfflineRevolutions(OfflineRevolutions offlineRev)
		{
			// The offline halves start at 0 and take visibility and unit from the saved combined
			// value. The saved 64-bit values are kept whole by the private constructor.
			return new RevolutionsValueGroupViewModel(new OfflineValueGroup<uint>
			{
				CustomerAlarmLevelHigh = new OfflineValue<uint>(0, offlineRev.CustomerAlarmLevelValue.IsVisible, offlineRev.CustomerAlarmLevelValue.Unit),
				CustomerAlarmLevelLow = new OfflineValue<uint>(0, offlineRev.CustomerAlarmLevelValue.IsVisible, offlineRev.CustomerAlarmLevelValue.Unit),
				ManufacturerAlarmLevelHigh = new OfflineValue<uint>(0, offlineRev.ManufacturerAlarmLevelValue.IsVisible, offlineRev.ManufacturerAlarmLevelValue.Unit),
				ManufacturerAlarmLevelLow = new OfflineValue<uint>(0, offlineRev.ManufacturerAlarmLevelValue.IsVisible, offlineRev.ManufacturerAlarmLevelValue.Unit)
			}, offlineRev);
		}

		/// <summary>
		/// Private constructor for offline helper method.
		/// </summary>
		/// <param name="offlineVg">New OfflineValueGroup.</param>
		/// <param name="offlineRev">OfflineRevolutions object.</param>
		RevolutionsValueGroupViewModel(OfflineValueGroup<uint> offlineVg, OfflineRevolutions offlineRev) : base(offlineVg)
		{
			// A null _rvg marks offline mode. The value getters then return the saved 64-bit
			// values instead of reading the device group.
			_rvg = null;
			_offlineManufacturerAlarmLevelValue = offlineRev.ManufacturerAlarmLevelValue.Value;
			_offlineCustomerAlarmLevelValue = offlineRev.CustomerAlarmLevelValue.Value;
		}

		void OnCustomerAlarmLevelSignalChanged(object sender, EventArgs e)
		{
			RaisePropertyChanged("CustomerAlarmLevelValue");
		}

		void OnCustomerAlarmLevelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (String.Compare(e.PropertyName, "EditedValue", StringComparison.Ordinal) == 0)
			{
				// A combined value exists only when both halves hold a valid edit. A null or
				// rejected half makes the whole edit null.
				if (!(CustomerAlarmLevelLow.EditedValue is uint) || !(CustomerAlarmLevelHigh.EditedValue is uint))
				{
					_customerAlarmLevelEditedValue = null;
				}
				else
				{
					// Worked example: high 1 and low 5 give (1 << 32) + 5 = 4294967301. The high
					// half must be widened to ulong before the shift, or it would be lost.
					_customerAlarmLevelEditedValue = ((ulong)(uint)CustomerAlarmLevelHigh.EditedValue << 32) + (uint)CustomerAlarmLevelLow.EditedValue;
				}
				RaisePropertyChanged("CustomerAlarmLevelEditedValue");
			}
			else if (String.Compare(e.PropertyName, "EditMode", StringComparison.Ordinal) == 0)
			{
				// Errors belong to the combined property, so they are dropped whenever a half's
				// edit mode changes.
				ClearError("CustomerAlarmLevelEditedValue");
			}
		}

		void OnManufacturerAlarmLevelSignalChanged(object sender, EventArgs e)
		{
			RaisePropertyChanged("ManufacturerAlarmLevelValue");
		}

		void OnManufacturerAlarmLevelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (String.Compare(e.PropertyName, "EditedValue", StringComparison.Ordinal) == 0)
			{
				if (!(ManufacturerAlarmLevelLow.EditedValue is uint) || !(ManufacturerAlarmLevelHigh.EditedValue is uint))
				{
					_manufacturerAlarmLevelEditedValue = null;
				}
				else
				{
					// Same composition as the customer limit, with high << 32 plus low.
					_manufacturerAlarmLevelEditedValue = ((ulong)(uint)ManufacturerAlarmLevelHigh.EditedValue << 32) + (uint)ManufacturerAlarmLevelLow.EditedValue;
				}
				RaisePropertyChanged("ManufacturerAlarmLevelEditedValue");
			}
			else if (String.Compare(e.PropertyName, "EditMode", StringComparison.Ordinal) == 0)
			{
				ClearError("ManufacturerAlarmLevelEditedValue");
			}
		}

		/// <summary>
		/// Read access to the ulong manufacturer alarm level of the ValueGroup.
		/// </summary>
		public ulong ManufacturerAlarmLevelValue
		{
			get
			{
				return (_rvg != null) ? _rvg.ManufacturerAlarmLevelValue : _offlineManufacturerAlarmLevelValue;
			}
		}

		/// <summary>
		/// Read access to the ulong customer alarm level of the ValueGroup.
		/// </summary>
		public ulong CustomerAlarmLevelValue
		{
			get
			{
				return (_rvg != null) ? _rvg.CustomerAlarmLevelValue : _offlineCustomerAlarmLevelValue;
			}
		}

		/// <summary>
		/// Access to the edited customer alarm level of the ValueGroup.
		/// </summary>
		public object CustomerAlarmLevelEditedValue
		{
			get
			{
				return _customerAlarmLevelEditedValue;
			}
			set
			{
				ClearError("CustomerAlarmLevelEditedValue");
				// Text holding a 64-bit number is split like a ulong.
				ulong number;
				if (value is string && ulong.TryParse(((string)value).Trim(), out number))
					value = number;
				if (value is ulong || value is uint)
				{
					// A ulong or uint input is split into its two 32-bit halves. For example,
					// 4294967301 gives high 1 and low 5, and a uint input always gives high 0.
					CustomerAlarmLevelHigh.EditedValue = (uint)((ulong)(dynamic)value >> 32);
					CustomerAlarmLevelLow.EditedValue = (uint)(dynamic)value;
				}
				else
				{
					// Any other input, such as other text or null, goes to both halves as it is.
					// Each half then reports its own parse error, and a null clears both.
					CustomerAlarmLevelHigh.EditedValue = value;
					CustomerAlarmLevelLow.EditedValue = value;
				}
				// Only one error is reported for the combined value. The high half's error takes
				// precedence over the low half's.
				if (CustomerAlarmLevelHigh.HasErrors)
				{
					AddError("CustomerAlarmLevelEditedValue", CustomerAlarmLevelHigh.Error);
				}
				else if (CustomerAlarmLevelLow.HasErrors)
				{
					AddError("CustomerAlarmLevelEditedValue", CustomerAlarmLevelLow.Error);
				}
				// The raw input is stored after the halves are set. This overrides the value
				// rebuilt by OnCustomerAlarmLevelPropertyChanged, which the half setters may have
				// triggered.
				_customerAlarmLevelEditedValue = value;
				RaisePropertyChanged("CustomerAlarmLevelEditedValue");
			}
		}

		/// <summary>
		/// Access to the edited manufacturer alarm level of the ValueGroup.
		/// </summary>
		public object ManufacturerAlarmLevelEditedValue
		{
			get
			{
				return _manufacturerAlarmLevelEditedValue;
			}
			set
			{
				ClearError("ManufacturerAlarmLevelEditedValue");
				ulong number;
				if (value is string && ulong.TryParse(((string)value).Trim(), out number))
					value = number;
				if (value is ulong || value is uint)
				{
					// Same split as the customer setter, with the upper 32 bits going to the high
					// half and the lower 32 bits to the low half.
					ManufacturerAlarmLevelHigh.EditedValue = (uint)((ulong)(dynamic)value >> 32);
					ManufacturerAlarmLevelLow.EditedValue = (uint)(dynamic)value;
				}
				else
				{
					ManufacturerAlarmLevelHigh.EditedValue = value;
					ManufacturerAlarmLevelLow.EditedValue = value;
				}
				// The high half's error takes precedence, as in the customer setter.
				if (ManufacturerAlarmLevelHigh.HasErrors)
				{
					AddError("ManufacturerAlarmLevelEditedValue", ManufacturerAlarmLevelHigh.Error);
				}
				else if (ManufacturerAlarmLevelLow.HasErrors)
				{
					AddError("ManufacturerAlarmLevelEditedValue", ManufacturerAlarmLevelLow.Error);
				}
				// The raw input overrides the value rebuilt by the property-changed handler during
				// the half assignments.
				_manufacturerAlarmLevelEditedValue = value;
				RaisePropertyChanged("ManufacturerAlarmLevelEditedValue");
			}
		}
	}
}
