/*
 * Checks the event manager's listener registry through the EventsTester scene: a listener hears
 * only events of its own type, keeps hearing them on later dispatches, and stops once removed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class EventBusTests : GameTest
    {
        [Fact]
        public void ListenersGetTheEventsOfTheirTypeUntilRemoved()
        {
            // Collects every engine log message so the test can count the tester's "event 1"
            // lines.
            List<string> logged = new List<string>();
            void Log(LogType type, string message) => logged.Add(message);
            Engine.Logged += Log;
            try
            {
                SceneManager.LoadScene("EventsTester");
                // One frame lets the scene's Start run before anything is checked.
                Engine.Frame();
                // Start listens for Event1, then dispatches Event1 (heard) and Event2 (no listener of that type).
                Assert.Equal(new[] { "event 1" }, logged.FindAll(m => m.StartsWith("event")));

                EventsTester tester = Find<EventsTester>();
                EventManager.Instance.Dispatch(new Event1());
                Assert.Equal(2, logged.FindAll(m => m == "event 1").Count);

                // Removal passes the same instance method as Start registered, so the delegates
                // compare equal. After removal the count stays at 2.
                EventManager.Instance.RemoveListener<Event1>(tester.OnEvent1);
                EventManager.Instance.Dispatch(new Event1());
                Assert.Equal(2, logged.FindAll(m => m == "event 1").Count);
                AssertNoErrors();
            }
            finally
            {
                // Unsubscribed in finally so a failing assertion does not leave this test's logger
                // attached to later tests.
                Engine.Logged -= Log;
            }
        }
    }
}
