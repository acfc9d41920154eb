/*
 * Keeps a set of observers and a changed flag, and delivers update calls only after setChanged has
 * been called. Registration, removal and flag changes all lock on the instance. notifyObservers
 * takes a copy of the list and clears the flag under that lock, then calls each observer outside
 * it. A subclass is expected to call setChanged and then notifyObservers.
 */
using System;
using System.Collections;

namespace com.prideren.omne.om {
    public class Observable {
        /// <summary>
        /// Set by setChanged and cleared by clearChanged or by a delivering notifyObservers; while
        /// false, notifyObservers returns without calling anyone.
        /// </summary>
        private bool changed = false;
        private ArrayList oObserverList;
        public Observable() {
            // The synchronized wrapper guards single list calls, while the lock(this) blocks make
            // Contains-then-Add and Contains-then-Remove atomic.
            oObserverList = ArrayList.Synchronized(new ArrayList());
        }
        public virtual void addObserver(Observer o) {
            lock (this)
            {
                if (o == null)
                    throw new NullReferenceException();
                // Adding the same observer twice leaves one entry, so it gets one update per
                // notification.
                if (!oObserverList.Contains(o))
                {
                    oObserverList.Add(o);
                }
            }
        }
        public virtual void deleteObserver(Observer oObs) {
            lock (this)
            {
                // An observer that is not registered, including null, is simply not found and
                // nothing changes.
                if (oObserverList.Contains(oObs))
                {
                    oObserverList.Remove(oObs);
                }
            }
        }
        public virtual void notifyObservers() {
            notifyObservers(null);
        }
        public virtual void notifyObservers(object arg) {
            object[] ooArray;
            int i;
            lock(this) {
                if (!changed)
                    return;
                // Copy and flag clear happen together, so a concurrent second call sees changed
                // false and returns; each setChanged yields at most one delivery round.
                ooArray = oObserverList.ToArray();
                clearChanged();
            }
            // Runs without the lock and over the copy, so list changes made by an update take
            // effect next round; the last-added observer is updated first.
            for (i = ooArray.Length - 1; i >= 0; i--)
                ((Observer)ooArray[i]).update(this, arg);
        }
        public virtual void deleteObservers() {
            int iSize;
            lock (this)
            {
                iSize = oObserverList.Count;
                oObserverList.RemoveRange(0, iSize);
            }
        }
        protected internal virtual void setChanged() {
            lock (this)
            {
                changed = true;
            }
        }
        protected internal virtual void clearChanged() {
            lock (this)
            {
                changed = false;
            }
        }
        public virtual bool hasChanged() {
            bool tchange = false;
            lock (this)
            {
                tchange = changed;
            }
            return tchange;
        }
        public virtual int countObservers() {
            int iSize = 0;
            lock (this)
            {
                iSize = oObserverList.Count;
            }
            return iSize;
        }
    }
}
