/*
 * Each run is the built example started with dotnet as its own process, given its input on stdin
 * and read to the end, and the outputs of a case's runs are joined in order and matched against
 * the case's regular expression. A fresh temp path per case, passed as EOS_LOBBIES, keeps cases
 * from seeing each other's lobbies, while each run still signs in as a new user.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// Each job through the example: its input ("|" between lines, "||" between runs sharing a lobby file) and its output
public class GameTests
{
	/// <summary>
	/// A one-player game: the host creates a lobby, readies and starts, then runs one more frame
	/// before the case's own moves.
	/// </summary>
	const string Game = "create|ready|start|frame|";

	/// <summary>
	/// In the join case, four runs join the one lobby, yet the regex allows only three client lines
	/// and a count of 4, so the last joiner is turned away from a full lobby.
	/// </summary>
	[Theory]
	[InlineData("frame", @"^Signed in as \w+\ncursor=None\n$")]
	[InlineData("name Test|create||find|join 0||find|join 0||find|join 0||find|join 0|find", @"^Signed in as (\w+)\n([\s\S]*?Client connecting to \1\n){3}(?![\s\S]*Client)[\s\S]*\nlobby 0: Test \| 4\ncursor=None\n$")]
	[InlineData("name A thirty character lobby name!|create||name abcdefghijklmnopqrstuvwxyz and more|create||find|find",
		@"\nlobby 0: A thirty character lobby name! \| 1\nlobby 1: abcdefghijklmnopqrstuvwxyz\.\.\. \| 1\ncursor=None\n$")]
	[InlineData("name First|create||find|join 0|find|LeaveLobby|find", @"First \| 2\n[\s\S]*Servidor Terminado\n[\s\S]*\nlobby 0: First \| 1\ncursor=None\n$")]
	[InlineData("create|client|client|ready|start|frame", @"\n(\d), (?!\1)(\d), (?!\1|\2)\d, \nProps: \1, \nHunters: \2, \n" +
		@"((?<=0, \n)You are a hunter!\ncursor=Locked .* hunter=True|(?<=[12], \n)You are a prop!\ncursor=Locked .* hunter=False) ")]
	[InlineData("create|start|client|drop|ready|start", @"^Signed in as \w+\n(cursor=None\n){5}0, \nProps: 0, \nNo Hunters\nYou are a prop!\ncursor=Locked ")]
	[InlineData("create|ready|start|LeaveLobby|start", @"Servidor Terminado\ncursor=None\n.*called when server was not active")]
	[InlineData(Game + "Walk 0 1|Walk 0 0|mouse 360 0|Walk 0 1|Jump", @"-2.40\) velocity=\(0.00, -9.81, 26.10\).*\n.*\(0.00, -9.81, 0.00\).*\n" +
		@".*-4.00\).*\n.*\(26.10, -9.81, 0.00\) grounded=True.*\n.*grounded=False.*\n$")]
	[InlineData(Game + "mouse 0 200|mouse 0 -400|mouse 360 0|Click|mouse 40 0|RotateObject 1|RotateObject 0",
		@"\(320.00, 0.00, 0.00\) .*\n.*=\(0.00, 0.00, 0.00\) .*=\(25.00, 0.00, 0.00\) .*\n.*=\(0.00, 90.00, 0.00\) .*=\(25.00, 0.00, 0.00\) .*\n.*\n" +
		@".*=\(0.00, 90.00, 0.00\) .*=\((?!25.00, 0.00).*\n.*=\(0.00, 90.83, 0.00\) .*\n.*=\(0.00, 90.83, 0.00\) .*\n$")]
	[InlineData(Game + "Click|mouse 0 -200|Click|mouse 360 0|Click",
		@"object=False collider= disguise=\n.*\n.*pivot=\(0.00, 1.20, 0.00\).*object=True collider=\(1.00, 1.50, 1.00\) disguise=Barrel\n.*\n.*collider=\(2.00, 2.00, 2.00\) disguise=Crate\n$")]
	public void Job(string runs, string printed)
	{
		var lobbies = Path.GetTempPath() + Guid.NewGuid();
		Assert.Matches(printed, string.Concat(runs.Split("||").Select(lines =>
		{
			var start = new ProcessStartInfo("dotnet", AppContext.BaseDirectory + "example.dll") { RedirectStandardInput = true, RedirectStandardOutput = true };
			start.Environment["EOS_LOBBIES"] = lobbies;
			using var example = Process.Start(start);
			example.StandardInput.Write(lines.Replace('|', '\n'));
			// Closing stdin ends the example's read loop, so the process exits and ReadToEnd
			// returns.
			example.StandardInput.Close();
			return example.StandardOutput.ReadToEnd();
		})));
	}
}
