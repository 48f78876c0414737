using AIBehavior;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J29: the FSM runs a machine of the game's own states and triggers.
    public class FsmTests
    {
        /// <summary>
        /// Build sets these four fields afresh. Each test calls Build first, so no machine carries
        /// over between tests.
        /// </summary>
        private AIBehaviors fsm;
        private PlaceholderState idle;
        private PlaceholderState run;
        private ProbabilityTrigger toRun;

        // idle --ProbabilityTrigger--> run, all on one states object under the machine's object.
        private void Build()
        {
            StandInDriver.Reset();
            var go = new GameObject("Monster");
            var statesGo = new GameObject("States");
            statesGo.transform.parent = go.transform;

            idle = statesGo.AddComponent<PlaceholderState>();
            idle.name = "Idle";
            run = statesGo.AddComponent<PlaceholderState>();
            run.name = "Run";
            toRun = statesGo.AddComponent<ProbabilityTrigger>();
            // Probability 0 holds the machine in idle until a test raises it to 1.
            toRun.probability = 0f;
            toRun.transitionState = run;
            idle.triggers = new BaseTrigger[] { toRun };
            var back = statesGo.AddComponent<TimerTrigger>();
            // This half-second duration is the span the first test measures on the way back to
            // idle.
            back.duration = 0.5f;
            back.transitionState = idle;
            run.triggers = new BaseTrigger[] { back };

            fsm = go.AddComponent<AIBehaviors>();
            fsm.statesGameObject = statesGo;
            fsm.initialState = idle;
        }

        [Fact]
        public void TriggerChangesStateAndRaisesOnStateChanged()
        {
            Build();
            BaseState changedTo = null, changedFrom = null;
            fsm.onStateChanged += (newState, prevState) => { changedTo = newState; changedFrom = prevState; };

            StandInDriver.RunFrames(10);
            Assert.Same(idle, fsm.currentState);
            // After ten frames in idle, stateTime is ten frame steps, compared to four decimal
            // places.
            Assert.Equal(StandInDriver.DeltaTime * 10, idle.stateTime, 4);

            // The game's trigger now fires on its next evaluation.
            toRun.probability = 1f;
            // The second argument caps the wait at two frames. Once probability is 1, the trigger
            // must fire on its next evaluation.
            Assert.True(StandInDriver.RunUntil(() => fsm.currentState == run, 2));
            Assert.Same(run, changedTo);
            Assert.Same(idle, changedFrom);
            Assert.Same(idle, fsm.previousState);
            // The machine lists the states of its states object, idle then run.
            Assert.Equal(new BaseState[] { idle, run }, fsm.GetAllStates());

            // run's timer, started on entry, leads back to idle half a second later.
            toRun.probability = 0f;
            float enteredAt = Time.time;
            Assert.True(StandInDriver.RunUntil(() => fsm.currentState == idle, 60));
            // The upper bound allows one and a half frames beyond 0.5 s, because the timer is only
            // checked once per frame and the start time was read after run was entered.
            Assert.InRange(Time.time - enteredAt, 0.5f, 0.5f + StandInDriver.DeltaTime * 1.5f);
            Assert.Same(idle, changedTo);
        }

        [Fact]
        public void ChangeByNamePassesInitParamAndHandlerVetoes()
        {
            Build();
            StandInDriver.RunFrames(2);

            // Only intParam is set, and afterwards run's flags show INT but not STR, so setting a
            // field marks its type.
            var param = new BaseState.InitParam();
            param.intParam = 42;
            fsm.ChangeActiveStateByName("Run", param);
            Assert.Same(run, fsm.currentState);
            Assert.True(run.initParam.HasFlag(BaseState.InitParam.Type.INT));
            Assert.False(run.initParam.HasFlag(BaseState.InitParam.Type.STR));
            Assert.Equal(42, run.initParam.intParam);

            // A handler returning true vetoes; a finalState redirects.
            fsm.stateChangeHandler = (BaseState cur, BaseState next, out BaseState final) => { final = null; return next == idle; };
            fsm.ChangeActiveStateByName("Idle");
            Assert.Same(run, fsm.currentState);

            // Returning false with final set redirects: asking for run ends in idle. That change
            // passes no parameter, so idle's INT flag stays clear.
            fsm.stateChangeHandler = (BaseState cur, BaseState next, out BaseState final) => { final = idle; return false; };
            fsm.ChangeActiveState(run);
            Assert.Same(idle, fsm.currentState);
            Assert.False(idle.initParam.HasFlag(BaseState.InitParam.Type.INT));
        }
    }
}
