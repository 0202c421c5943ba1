using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Launch;

// Music: Track1 30 s, Track2 25 s, Track3 35 s; a 5 s radio insert every 20 s with 1 s fades.
public class MusicTests
{
    static AudioSource Music => Get<AudioSource>("Music");

    [Fact]
    public void PlaylistPlaysItsTracksInOrder()
    {
        HostSession host = Game();
        AudioClip track1 = Music.clip;
        Assert.Equal("Track1", track1.name);
        Assert.True(Music.isPlaying);
        host.Execute("wait 30");
        Assert.Equal("Track2", Music.clip.name);

        // After a gap, in which Track2 ends, an empty entry is passed over and the list starts again.
        Scenes.Set(Get<PlaylistPlayer>("Music"), "_gapSeconds", 1f, "_tracks", new List<AudioClip> { track1, Music.clip, null });
        host.Execute("wait 27.5");
        Assert.Equal("Track1", Music.clip.name);
        Assert.True(Music.isPlaying);
    }

    [Fact]
    public void NextAndPreviousMoveOneTrack()
    {
        HostSession host = Game("wait 10", "pause", "resume", "call Music Next", "wait 0.5");
        Assert.Equal("Track2", Music.clip.name);
        host.Do("call Music Previous", "wait 0.5");
        Assert.Equal("Track1", Music.clip.name);
        // Track1 starts again from its beginning, not where the application was sent away.
        Assert.True(Music.time < 1f);
    }

    [Fact]
    public void PauseHoldsTheTrackResumeGoesOnAndStopEndsIt()
    {
        HostSession host = Game("call Music Pause");
        float time = Music.time;
        // Neither a radio insert nor the application's return plays over the pause.
        host.Do("wait 21", "pause", "resume", "wait 1");
        Assert.False(Music.isPlaying || Get<AudioSource>("Music/Radio").isPlaying);
        Assert.Equal((time, 1f), (Music.time, Music.volume));
        host.Do("call Music Resume", "wait 1");
        Assert.True(Music.isPlaying && Music.time > time);

        host.Do("call Music Stop", "pause", "resume", "wait 1");
        Assert.False(Music.isPlaying);
    }

    [Fact]
    public void RadioInsertFadesTheMusicOutAndBack()
    {
        HostSession host = Game("wait 20.5");
        Assert.InRange(Music.volume, 0.1f, 0.9f);
        host.Execute("wait 1");
        AudioSource radio = Get<AudioSource>("Music/Radio");
        Assert.Equal(0f, Music.volume);
        Assert.True(radio.isPlaying);
        Assert.Equal("Radio1", radio.clip.name);
        host.Execute("wait 6");
        Assert.False(radio.isPlaying);
        Assert.Equal(1f, Music.volume);
    }
}
