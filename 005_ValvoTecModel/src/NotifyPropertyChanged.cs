/*
 * Base class that supplies PropertyChanged and a protected method to raise it, which derived
 * models call from their setters after storing a value. The handler is copied to a local before
 * the null check, so an unsubscribe at that moment cannot cause a NullReferenceException.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValvoTec.Model
{
    /// <summary>
    /// Classe a qual sinaliza mudança de valores.
    /// </summary>
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
