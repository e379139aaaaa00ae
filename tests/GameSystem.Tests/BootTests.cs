/*
 * Checks that a new Play taken to the title shows the text はじめから.
 */
using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	public class BootTests
	{
		[Fact]
		public void FirstStartReachesTheTitle()
		{
			Play play = new Play();
			play.ToTitle();
			Assert.True(play.Shows("はじめから"));
		}
	}
}
