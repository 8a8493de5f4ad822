/*
 * Raises PropertyChanged only when a property's stored value actually changes. Both SetProperty
 * overloads compare the old and new values, using Object.Equals or a supplied comparer. Only when
 * the values differ do they assign the field and raise the event with the calling member's name.
 * They return whether a change happened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
        
        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so setters can call this
        /// without arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // The static Equals handles null on either side, so setting null over null does not
            // raise the event.
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, IEqualityComparer<T> comparer, [CallerMemberName] string propertyName = null)
        {
            // Lets callers decide what counts as equal, such as case-insensitive strings or
            // comparing products by a key.
            if (comparer.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
