/*
 * Base for view models that report property changes and per-property validation messages to WPF.
 * Messages are kept in a dictionary from property name to a list of messages. AddError,
 * RemoveError and ClearErrors change that dictionary and raise ErrorsChanged, while GetErrors,
 * HasErrors and Errors read it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Reflection;
using M3U_Copy.Domain.Properties;
using log4net;
using System.Linq;

namespace M3U_Copy.Domain
{
	public abstract class VMBase : DependencyObject, INotifyPropertyChanged, INotifyDataErrorInfo, INotifyDataErrorInfoAdd
	{
		#region INotifyPropertyChanged Members (from ViewModelBase)

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, e);
		}

		#endregion // INotifyPropertyChanged Members (from ViewModelBase)

		#region INotifyDataErrorInfo Members

		public void OnErrorsChanged(string propertyName)
		{
			if (ErrorsChanged != null)
			{
				ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
			}
		}

		#region INotifyDataErrorInfo Members

		public event System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs> ErrorsChanged;
		/// <summary>
		/// A null or empty name returns every message of every property, while a name with no
		/// messages returns null rather than an empty list.
		/// </summary>
		public System.Collections.IEnumerable GetErrors(string propertyName)
		{
			if (String.IsNullOrEmpty(propertyName))
			{
				return errors.SelectMany(err => err.Value.ToList());
			}
			else
			{
				if (errors.ContainsKey(propertyName))
				{
					if (errors[propertyName] != null && errors[propertyName].Count > 0)
					{
						return errors[propertyName].ToList();
					}
				}
				return null;
			}
		}

		#endregion // INotifyDataErrorInfo Members
		public bool HasErrors
		{
			get
			{
				return (errors.Any(propErrors => propErrors.Value.Count > 0));
			}
		}
		
		/// <summary>
		/// Each message is prefixed with the resource string named by its property key, or with the
		/// key itself when there is no such resource, as in TargetPath: message.
		/// </summary>
		public IEnumerable<string> Errors
		{
			get
			{
				List<string> ret = new List<string>();
				foreach (KeyValuePair<string, List<string>> error in errors)
				{
					var label = Resources.ResourceManager.GetString(error.Key);
					if (label == null)
					{
						label = error.Key;
					}
					foreach (string item in error.Value)
					{
						ret.Add(label + ": " + item);
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// Messages accumulate, duplicates included; an empty property name is ignored without
		/// raising ErrorsChanged.
		/// </summary>
		public void AddError(string propertyName, string message)
		{
			if (string.IsNullOrEmpty(propertyName))
				return;

			if (errors.ContainsKey(propertyName) && errors[propertyName] != null)
			{
				errors[propertyName].Add(message);
			}
			else
			{
				List<string> newErrors = new List<string>();
				newErrors.Add(message);
				errors.Add(propertyName, newErrors);
			}
			OnErrorsChanged(propertyName);
		}

		public void ClearErrors()
		{
			errors.Clear();
			OnErrorsChanged(null);
		}

		/// <summary>
		/// Drops all of the property's messages at once and raises ErrorsChanged even when it had
		/// none.
		/// </summary>
		public void RemoveError(string propertyName)
		{
			if (errors.ContainsKey(propertyName))
			{
				errors.Remove(propertyName);
			}
			OnErrorsChanged(propertyName);
		}


		#endregion // INotifyDataErrorInfo Members

		/// <summary>
		/// All the error members above share this dictionary; HasErrors ignores keys whose list is
		/// empty.
		/// </summary>
		public Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();

		protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	}

}
