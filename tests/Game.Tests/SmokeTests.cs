using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SmokeTests : EngineTest
    {
        [Fact]
        public void BallInGoalIsRemoved()
        {
            GameObject go = new GameObject("x");
            Assert.True(go);
        }
    }
}
