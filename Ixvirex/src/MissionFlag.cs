/*
 * Mission states: TakeRest is -1, then Progress 0, Complete 1, WaitNewMission 2 and Received 3.
 */
using System;
using UnityEngine;

public enum MissionFlag{
    TakeRest = -1, Progress = 0, Complete, WaitNewMission, Received
}
