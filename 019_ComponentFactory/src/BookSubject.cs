/*
 * Keeps the one shared instance of an observer subject, reached through GetSubject, which holds a
 * list of observers and calls Update on each of them when notified.
 */
namespace ComponentFactory
{
    using ComponentInterface;
    using System;
    using System.Collections.Generic;

    public class BookSubject : ISubject
    {
        private List<IObserver> mObservers = new List<IObserver>();
        private static BookSubject sSubject = new BookSubject();

        private BookSubject()
        {
        }

        public static ISubject GetSubject()
        {
            return sSubject;
        }

        public void RegisterObserver(IObserver obs)
        {
            if (obs != null)
            {
                // List.Contains skips duplicates, so an observer registered twice is still updated
                // only once.
                if (!this.mObservers.Contains(obs))
                {
                    this.mObservers.Add(obs);
                }
            }
        }

        public void RemoveObserver(IObserver obs)
        {
            if (obs != null)
            {
                this.mObservers.Remove(obs);
            }
        }

        public void NotifyObserver()
        {
            int count = this.mObservers.Count;
            // Walking from the last index down lets an observer remove itself inside Update
            // without shifting the ones not yet called.
            for (int i = count - 1; i > -1; i--)
            {
                this.mObservers[i].Update();
            }
        }

        public IObserverMsg Message { get; set; }
    }
}
