/*
 * Subject side of the observer pairing: it registers and removes observers, notifies them and
 * holds a message.
 */
namespace ComponentInterface
{
    using System;
    public interface ISubject
    {
        void RegisterObserver(IObserver obs);
        void RemoveObserver(IObserver obs);
        void NotifyObserver();
        IObserverMsg Message { get; set; }
    }  
}
