/*
 * Subject side of an observer pattern, holding observers and a changed flag; notifyObservers can
 * pass an argument.
 */
using System;

public interface IObservable {
    void addObserver(IObserver o);
    void clearChanged();
    int countObservers();
    void deleteObserver(IObserver o);
    void deleteObservers();
    bool hasChanged();
    void notifyObservers();
    void notifyObservers(object arg);
    void setChanged();
}
