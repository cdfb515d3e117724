/*
 * Each frame, finds the scene's timer triggers and picks the start and finish ones by their flags.
 * It resets the elapsed time while the start trigger is occupied (both start triggers when not
 * singleplayer) and freezes it while the finish is occupied. It then writes a pre-start countdown
 * or the formatted elapsed time into the input field. Once the countdown reaches zero, the next
 * frame shows elapsed time instead.
 */
using System.Collections;
using System.Collections.Generic;
using ModTool.Interface;
using UnityEngine;
using UnityEngine.UI;

public class EventTimer : ModBehaviour
{
    public bool isCheckpointCounter;
    public bool isCounter = true;
    public bool TimeStop = false;
    public bool Countdown = false;
    public InputField TimerString;
    public float TimerTime;
    public float CountdownTime = 5f;
    public int CheckpointsRemaining;
    public int MaxChecks;
    string MinuteString;
    string SecondString;
    private TimerTrigger[] TimeTrialTrigger;
    public TimerTrigger FirstTTT;
    public TimerTrigger SecondTTT;
    private TimerTrigger FinishTTT;

    public void StopWatch()
    {
        // Pauses or resumes the elapsed-time count; a start trigger occupancy later clears the
        // pause again.
        TimeStop = !TimeStop;
    }

    void Update()
    {

        // The scene is rescanned every frame, and a later match overrides an earlier one, so with
        // duplicate flags the last trigger found wins.
        TimeTrialTrigger = FindObjectsOfType<TimerTrigger>();

        foreach (TimerTrigger TT in TimeTrialTrigger)
        {
            if (TT.IsFirstStartTrigger)
            {
                FirstTTT = TT;
            }
            if (TT.IsSecondStartTrigger)
            {
                SecondTTT = TT;
            }
            if (TT.IsFinish)
            {
                FinishTTT = TT;
            }
        }

        // The first start trigger's singleplayer flag alone decides whether the second start
        // trigger must also be occupied.
        if (FirstTTT.IsSingleplayer == false)
        {
            if (FirstTTT.InTrigger && SecondTTT.InTrigger)
            {
                TimeStop = false;
                TimerTime = 0f;
            }
        }
        else
        {
            if (FirstTTT.InTrigger)
            {
                TimeStop = false;
                TimerTime = 0f;
            }
        }
        // A finish trigger is optional; without one the time only stops through StopWatch.
        if (FinishTTT != null)
        {
            if (FinishTTT.InTrigger)
            {
                TimeStop = true;
                StartCoroutine(TimerHide());
            }

        }


        if (isCheckpointCounter == true)
        {
            // Any checkpoint text is replaced later in this same frame, unless the countdown is
            // paused.
            TimerString.text = "Checkpoints: " + CheckpointsRemaining.ToString() + "/" + MaxChecks.ToString();
        }
        if (Countdown == false)
        {
            if (!TimeStop)
            {
                TimerTime += Time.deltaTime;
            }

            // For example, 75.25 s gives minutes 1 ("01"), seconds 15.25 ("15") and milis 250,
            // shown as "Time:01:15.250".
            float minutes = Mathf.Floor(TimerTime / 60);
            float seconds = TimerTime % 60;

            // Milliseconds are printed without zero padding, so 5 ms shows as ".5".
            float milis = (int)(TimerTime * 1000f) % 1000;

            if (minutes < 10)
            {
                MinuteString = "0" + minutes;
            }
            else
            {
                MinuteString = minutes.ToString();
            }
            if (seconds < 10)
            {
                SecondString = "0" + (int)seconds;
            }
            else
            {
                SecondString = ((int)seconds).ToString();
            }



            TimerString.text = "Time:" + MinuteString + ":" + SecondString + "." + milis.ToString();



        }
        else
        {
            if (!TimeStop)
            {
                //STARTING COUNTDOWN
                CountdownTime -= Time.deltaTime;
                // Clamping at zero lets the exact equality check below end the countdown.
                CountdownTime = Mathf.Clamp(CountdownTime, 0, CountdownTime);
                // For example, 3.4 s left shows "3", and the whole final second shows "GO!".
                if (CountdownTime > 1f)
                {
                    TimerString.text = ((int)CountdownTime).ToString();
                }
                else
                {
                    TimerString.text = "GO!";
                    isCounter = true;
                    // Elapsed time already accumulates during that final second.
                    TimerTime += Time.deltaTime;
                }
                if (CountdownTime == 0f)
                {
                    Countdown = false;
                }
            }
        }
    }

    IEnumerator TimerHide()
    {
        yield return new WaitForSeconds(6f);
    }
}
