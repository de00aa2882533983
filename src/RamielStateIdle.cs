/*
 * Idle pause: movement resumes and the state waits a random time, which gets shorter as the
 * controller loses life.
 */
using System;
using UnityEngine;

public class RamielStateIdle : IRamielState {
    private readonly RamielController ramielController;
    private float currentWaitTime;
    private float waitTime;

    public RamielStateIdle(RamielController ramielController) {
        this.ramielController = ramielController;
    }

    public void preBeginState() {
        ramielController.doMove = true;
        waitTime = UnityEngine.Random.Range(ramielController.waitIdleTime.x, ramielController.waitIdleTime.y);
        // Removes up to 80% of the wait in proportion to life lost. With waitTime 10, initLife 100
        // and life 50, it becomes 10 - 0.5 * 10 * 0.8 = 6.
        waitTime = waitTime - ((float)ramielController.initLife - ramielController.life) / ramielController.initLife * waitTime * 0.8F;

        currentWaitTime = 0;
    }
    public bool beginState() {
        currentWaitTime += Time.deltaTime;
        return currentWaitTime < waitTime;
    }
    public void preUpdateState() {

    }
    public bool updateState() {
        return false;
    }
    public void preEndState() {

    }

    public bool endState() {
        return false;
    }

    public void postEndState() {

    }
}
