/*
 * Holds best level, money and chips. Money has no setter and changes only through addMoney and
 * withdrawMoney, while chips can also be set directly.
 */
using System;

[Serializable]
public class ScoreSavedData {
    int bestLevel;
    int money;
    int chips;

    public ScoreSavedData() {
    }

    public int BestLevel {
        get {
            return bestLevel;
        }

        set {
            bestLevel = value;
        }
    }

    public int Money {
        get {
            return money;
        }
    }

    public int Chips {
        get {
            return chips;
        }

        set {
            chips = value;
        }
    }

    /// <summary>
    /// Any value is added as given; a negative value lowers the balance, and int addition wraps on
    /// overflow in the default unchecked context.
    /// </summary>
    public void addMoney(int value) {
        money += value;
    }

    /// <summary>
    /// A withdrawal is all or nothing. With money 50, withdrawing 80 gives -30, so it returns false
    /// and money stays 50; withdrawing 50 leaves 0 and returns true.
    /// </summary>
    public bool withdrawMoney(int value) {
        if (money - value >= 0) {
            money -= value;
            return true;
        }
        else {
            return false;
        }
    }

    public void addChips(int value) {
        chips += value;
    }

    public bool withdrawChips(int value) {
        if (chips - value >= 0) {
            chips -= value;
            return true;
        }
        else {
            return false;
        }
    }
}
