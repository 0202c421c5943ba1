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
        Assert.Equal("Track1", Music.clip.name);
        Assert.True(Music.isPlaying);
        host.Execute("wait 30");
        Assert.Equal("Track2", Music.clip.name);
    }

    [Fact]
    public void NextAndPreviousMoveOneTrack()
    {
        HostSession host = Game("call Music Next", "wait 0.5");
        Assert.Equal("Track2", Music.clip.name);
        host.Do("call Music Previous", "wait 0.5");
        Assert.Equal("Track1", Music.clip.name);
    }

    [Fact]
    public void PauseHoldsTheTrackResumeGoesOnAndStopEndsIt()
    {
        HostSession host = Game("call Music Pause");
        float time = Music.time;
        host.Execute("wait 1");
        Assert.False(Music.isPlaying);
        Assert.Equal(time, Music.time);
        host.Do("call Music Resume", "wait 1");
        Assert.True(Music.isPlaying && Music.time > time);

        host.Do("call Music Stop", "wait 1");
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
