/*
 * Drives ServerStatisticsService with an injected clock, so sliding one-minute windows, capped
 * recent lists and the daily file counter can be checked at exact times. Each test moves _now,
 * records events and reads a snapshot.
 */
using DocumentServer.Windows.Services;
using Xunit;

namespace DocumentServer.Windows.Tests;

public class ServerStatisticsServiceTests
{
    /// <summary>
    /// Starts two minutes before midnight so a test can cross into a new day.
    /// </summary>
    private DateTime _now = new(2026, 5, 4, 23, 58, 0);
    private readonly ServerStatisticsService _statistics;

    public ServerStatisticsServiceTests() => _statistics = new ServerStatisticsService(() => _now);

    [Fact]
    public void CountsRequestsClientsAndTrafficWithinTheLastMinute()
    {
        _statistics.RecordRequest("192.168.1.20");
        _now = _now.AddSeconds(30);
        _statistics.RecordRequest("192.168.1.21");
        _statistics.RecordRequest("192.168.1.21");
        _statistics.RecordTraffic(1000);
        _now = _now.AddSeconds(4);
        _statistics.RecordTraffic(500);

        var snapshot = _statistics.GetSnapshot(isRunning: true);
        // Three requests fall within the minute from two distinct addresses, and the 1500 recorded
        // bytes are expected to read as 300 bytes per second.
        Assert.Equal((3, 2, 300d), (snapshot.RequestsPerMinute, snapshot.OnlineClientsCount, snapshot.CurrentTrafficBytesPerSecond));
        Assert.Equal(60, snapshot.TrafficHistory.Count);
        Assert.Equal(1500, snapshot.TrafficHistory.Sum(x => x.BytesPerSecond));

        // Now 23:59:01: the 23:58:00 request is 61 seconds old and drops out, leaving two requests
        // from one client, and traffic from 27 seconds ago no longer counts as current.
        _now = _now.AddSeconds(27);
        snapshot = _statistics.GetSnapshot(isRunning: true);
        Assert.Equal((2, 1, 0d), (snapshot.RequestsPerMinute, snapshot.OnlineClientsCount, snapshot.CurrentTrafficBytesPerSecond));
        // Recent clients hold each address once with its last-seen time, newest first.
        Assert.Equal(["192.168.1.21  23:58:30", "192.168.1.20  23:58:00"], snapshot.RecentClients);
    }

    [Fact]
    public void ListsAreNewestFirstAndCappedAtTwenty()
    {
        for (var i = 1; i <= 25; i++)
        {
            _now = _now.AddSeconds(1);
            _statistics.RecordRequest($"10.0.0.{i}");
            _statistics.RecordFileServed($"file{i}.pdf", $"10.0.0.{i}");
        }

        var snapshot = _statistics.GetSnapshot(isRunning: true);
        Assert.Equal((20, 20, 25), (snapshot.RecentClients.Count, snapshot.RecentFiles.Count, snapshot.FilesServedToday));
        Assert.Equal("10.0.0.25  23:58:25", snapshot.RecentClients[0]);
        Assert.Equal("23:58:25  file25.pdf  10.0.0.25", snapshot.RecentFiles[0]);
        // Files 1 to 5 were pushed out by the cap of twenty, so the last entry is file6.
        Assert.Equal("23:58:06  file6.pdf  10.0.0.6", snapshot.RecentFiles[19]);
    }

    [Fact]
    public void StoppedServerShowsNoLiveFiguresAndANewDayStartsFromZero()
    {
        _statistics.RecordRequest("10.0.0.1");
        _statistics.RecordTraffic(5000);
        _statistics.RecordFileServed("a.pdf", "10.0.0.1");

        var stopped = _statistics.GetSnapshot(isRunning: false);
        Assert.Equal((0, 0, 0d), (stopped.RequestsPerMinute, stopped.OnlineClientsCount, stopped.CurrentTrafficBytesPerSecond));
        // A stopped server zeroes only the live figures; the daily count and the lists remain.
        Assert.Equal((1, 1, 1), (stopped.FilesServedToday, stopped.RecentClients.Count, stopped.RecentFiles.Count));

        // 23:58 plus three minutes is 00:01 the next day, so the daily counter starts over.
        _now = _now.AddMinutes(3);
        Assert.Equal(0, _statistics.GetSnapshot(isRunning: true).FilesServedToday);
    }
}
