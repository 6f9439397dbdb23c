/*
 * Plays background music through MediaPlayer and sound effects through SoundEffectInstance
 * objects, as an XNA GameComponent. Five effects are loaded at construction into fixed pools of
 * preallocated instances that are reused. Other named sounds come from a dictionary and take one
 * of 32 slots, each holding an instance created per play and disposed once it stops. Songs are
 * loaded by name, then played, paused, stopped or faded, and the nested MusicFadeEffect advances
 * each fade during Update. Toggling Enabled pauses or resumes the pools, the slots and the music
 * together, and the MediaStateChanged handler clears song state when playback stops.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
#endregion

namespace FunGame
{
    public class AudioManager : GameComponent
    {
        #region Fields
        /// <summary>
        /// Size of the general slot array _playingSounds, so slot indices returned by PlaySound and
        /// accepted by StopSound and AdjustVolumeOfPlayingSound lie in 0..31.
        /// </summary>
        const int MaxSounds = 32;
        /// <summary>
        /// These pool sizes cap how many copies of each preloaded effect can sound at once. When
        /// every instance in a pool is busy, a further request for that effect is dropped.
        /// </summary>
        const int MaxLaserSounds = 32;
        const int MaxRocketSounds = 16;
        const int MaxSeekerSounds = 8;
        const int MaxBeamSounds = 8;
        const int MaxExplosionSounds = 16;
        /// <summary>
        /// Positional sounds farther than this are not started, and playing ones are muted. Volume
        /// falls linearly from full at distance 0 to zero at this distance.
        /// </summary>
        const float MaxSoundDistance = 7000.0f;
        /// <summary>
        /// A separate ContentManager, so UnloadContent releases only the assets loaded through it
        /// and not the game's own content.
        /// </summary>
        ContentManager _content;
        /// <summary>
        /// Songs are keyed by the name given to LoadSong, which may differ from the asset path it
        /// was loaded from.
        /// </summary>
        Dictionary<string, Song> _songs = new Dictionary<string, Song>();
        /// <summary>
        /// The Song last handed to MediaPlayer, or null when none; UpdateStateChange clears it once
        /// MediaPlayer reports Stopped.
        /// </summary>
        Song _currentSong;
        Dictionary<string, SoundEffect> _sounds = new Dictionary<string, SoundEffect>();
        SoundEffect laserEffect, rocketEffect, seekerEffect, explosionEffect, beamEffect;
        /// <summary>
        /// A null slot is free. Instances are created on play and are disposed and nulled by
        /// StopSound, StopAllSounds or by Update once they have stopped.
        /// </summary>
        SoundEffectInstance[] _playingSounds = new SoundEffectInstance[MaxSounds];
        SoundEffectInstance[] laserSounds = new SoundEffectInstance[MaxLaserSounds];
        SoundEffectInstance[] rocketSounds = new SoundEffectInstance[MaxRocketSounds];
        SoundEffectInstance[] seekerSounds = new SoundEffectInstance[MaxSeekerSounds];
        SoundEffectInstance[] explosionSounds = new SoundEffectInstance[MaxExplosionSounds];
        /// <summary>
        /// The constructor sets beam instances to loop, so they play until StopBeamSound or
        /// StopAllSounds stops them.
        /// </summary>
        SoundEffectInstance[] beamSounds = new SoundEffectInstance[MaxBeamSounds];
        /// <summary>
        /// Records a pause asked for through PauseSong, kept apart from the pause caused by
        /// disabling the component, so re-enabling does not resume music the caller paused.
        /// </summary>
        bool _isMusicPaused;
        bool _isFading;
        /// <summary>
        /// _fadeEffect is only read while _isFading is true; FadeSong sets both, and Update or
        /// CancelFade clears the flag.
        /// </summary>
        MusicFadeEffect _fadeEffect;
        #endregion

        #region Properties
        /// <summary>
        /// Name passed to the last PlaySong; StopSong and UpdateStateChange reset it so the same
        /// name can be started again.
        /// </summary>
        public string CurrentSong { get; private set; }
        /// <summary>
        /// Both volume properties pass straight through to global XNA settings, so they affect all
        /// music and sound effects in the game, not only those started here.
        /// </summary>
        public float MusicVolume
        {
            get { return MediaPlayer.Volume; }
            set { MediaPlayer.Volume = value; }
        }
        public float SoundVolume
        {
            get { return SoundEffect.MasterVolume; }
            set { SoundEffect.MasterVolume = value; }
        }
        /// <summary>
        /// True from PlaySong until MediaPlayer stops, so a paused song still counts as active.
        /// </summary>
        public bool IsSongActive
        {
            get
            {
                return _currentSong != null && MediaPlayer.State != MediaState.Stopped;
            }
        }
        /// <summary>
        /// Reflects only pauses requested through PauseSong, not the pause caused by disabling the
        /// component.
        /// </summary>
        public bool IsSongPaused
        {
            get { return _currentSong != null && _isMusicPaused; }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Loads the five pooled effects from the game's content root and preallocates every pool
        /// instance, so playing them later creates no new instances. A missing asset makes Load
        /// throw here.
        /// </summary>
        public AudioManager(Game game)
            : base(game)
        {
            _content = new ContentManager(game.Content.ServiceProvider, game.Content.RootDirectory);
            laserEffect = _content.Load<SoundEffect>(@"Sound Effects/SpitLaser");
            rocketEffect = _content.Load<SoundEffect>(@"Sound Effects/RocketLaunch");
            seekerEffect = _content.Load<SoundEffect>(@"Sound Effects/Seeker");
            explosionEffect = _content.Load<SoundEffect>(@"Sound Effects/ExplosionCrack");
            beamEffect = _content.Load<SoundEffect>(@"Sound Effects/Beam");
            // Subscribed so UpdateStateChange can clear song state when music stops, including
            // when a non-repeating track ends on its own.
            MediaPlayer.MediaStateChanged += UpdateStateChange;

            for (int i = 0; i < MaxLaserSounds; i++)
            {
                laserSounds[i] = laserEffect.CreateInstance();
            }

            for (int i = 0; i < MaxRocketSounds; i++)
            {
                rocketSounds[i] = rocketEffect.CreateInstance();
            }

            for (int i = 0; i < MaxSeekerSounds; i++)
            {
                seekerSounds[i] = seekerEffect.CreateInstance();
            }

            for (int i = 0; i < MaxExplosionSounds; i++)
            {
                explosionSounds[i] = explosionEffect.CreateInstance();
            }

            for (int i = 0; i < MaxBeamSounds; i++)
            {
                beamSounds[i] = beamEffect.CreateInstance();
                // Looping keeps a beam sounding until it is stopped, which is why PlaySound hands
                // back its index for StopBeamSound.
                beamSounds[i].IsLooped = true;
            }
        }
        /// <summary>
        /// Same setup as the other constructor, except assets are loaded from contentFolder instead
        /// of the game's content root.
        /// </summary>
        public AudioManager(Game game, string contentFolder)
            : base(game)
        {
            _content = new ContentManager(game.Content.ServiceProvider, contentFolder);
            MediaPlayer.MediaStateChanged += UpdateStateChange;
            laserEffect = _content.Load<SoundEffect>(@"Sound Effects/SpitLaser");
            rocketEffect = _content.Load<SoundEffect>(@"Sound Effects/RocketLaunch");
            seekerEffect = _content.Load<SoundEffect>(@"Sound Effects/Seeker");
            explosionEffect = _content.Load<SoundEffect>(@"Sound Effects/ExplosionCrack");
            beamEffect = _content.Load<SoundEffect>(@"Sound Effects/Beam");

            for (int i = 0; i < MaxLaserSounds; i++)
            {
                laserSounds[i] = laserEffect.CreateInstance();
            }

            for (int i = 0; i < MaxRocketSounds; i++)
            {
                rocketSounds[i] = rocketEffect.CreateInstance();
            }

            for (int i = 0; i < MaxSeekerSounds; i++)
            {
                seekerSounds[i] = seekerEffect.CreateInstance();
            }

            for (int i = 0; i < MaxExplosionSounds; i++)
            {
                explosionSounds[i] = explosionEffect.CreateInstance();
            }

            for (int i = 0; i < MaxBeamSounds; i++)
            {
                beamSounds[i] = beamEffect.CreateInstance();
                beamSounds[i].IsLooped = true;
            }
        }

        /// <summary>
        /// Loads a song with the specified name.  The asset name can be 
        /// paired with aka name so it can be played with the normal name.
        /// </summary>
        /// <param name="songName">The name of the song to play.</param>
        public void LoadSong(string songName)
        {
            // The asset path doubles as the lookup name.
            LoadSong(songName, songName);
        }
        public void LoadSong(string songName, string songPath)
        {
            // Duplicate names are rejected rather than replaced, so each name maps to one song for
            // the manager's lifetime.
            if (_songs.ContainsKey(songName))
                throw new InvalidOperationException(string.Format("Song '{0}' has already been loaded", songName));
            _songs.Add(songName, _content.Load<Song>(songPath));
        }
        /// <summary>
        /// Loads a sound with the specified name.  The asset name can be 
        /// paired with aka name so it can be played with the normal name.
        /// </summary>
        public void LoadSound(string soundName)
        {
            LoadSound(soundName, soundName);
        }
        public void LoadSound(string soundName, string soundPath)
        {
            // As with songs, a second load under the same name throws instead of replacing the
            // first.
            if (_sounds.ContainsKey(soundName))
                throw new InvalidOperationException(string.Format("Sound '{0}' has already been loaded", soundName));
            _sounds.Add(soundName, _content.Load<SoundEffect>(soundPath));
        }
        /// <summary>
        /// Unloads the song and sound managers assets
        /// </summary>
        public void UnloadContent()
        {
            // Unloads every asset loaded through _content, which covers the five pooled effects as
            // well as the songs and sounds added by the Load methods.
            _content.Unload();
        }
        #endregion

        #region Public Song API
        /// <summary>
        /// Plays a song that was previously loaded without looping.
        /// </summary>
        public void PlaySong(string songName)
        {
            PlaySong(songName, false);
        }
        /// <summary>
        /// Plays a song that was previously loaded.
        /// </summary>
        public void PlaySong(string songName, bool loop)
        {
            // Requesting the song already named in CurrentSong does nothing, even with a different
            // loop flag, so a playing track is not restarted.
            if (CurrentSong != songName)
            {
                // The previous track is stopped before the lookup, so an unknown name throws
                // ArgumentException after the old music has already stopped.
                if (_currentSong != null)
                    StopSong();
                if (!_songs.TryGetValue(songName, out _currentSong))
                    throw new ArgumentException(string.Format("Song '{0}' not found", songName));

                CurrentSong = songName;
                _isMusicPaused = false;
                // IsRepeating is a global MediaPlayer setting, applied here to the new track.
                MediaPlayer.IsRepeating = loop;
                MediaPlayer.Play(_currentSong);

                // While disabled, the song is started and at once paused, with _isMusicPaused left
                // false, so OnEnabledChanged resumes it when the component is enabled again.
                if (!base.Enabled)
                {
                    MediaPlayer.Pause();
                }
            }
        }
        /// <summary>
        /// While disabled, MediaPlayer is already paused and only the flag is set. That keeps
        /// OnEnabledChanged from resuming the music later.
        /// </summary>
        public void PauseSong()
        {
            if (_currentSong != null && !_isMusicPaused)
            {
                if (base.Enabled)
                {
                    MediaPlayer.Pause();
                }
                _isMusicPaused = true;
            }
        }
        /// <summary>
        /// While disabled, only the flag is cleared, and the actual Resume happens in
        /// OnEnabledChanged when the component is enabled again.
        /// </summary>
        public void ResumeSong()
        {
            if (_currentSong != null && _isMusicPaused)
            {
                if (base.Enabled)
                {
                    MediaPlayer.Resume();
                }
                _isMusicPaused = false;
            }
        }
        /// <summary>
        /// Stops MediaPlayer and resets the pause flag and name, but _currentSong itself is cleared
        /// by UpdateStateChange when MediaPlayer reports the stop. If the player is already
        /// stopped, nothing changes.
        /// </summary>
        public void StopSong()
        {
            if (_currentSong != null)
            {
                if (MediaPlayer.State != MediaState.Stopped)
                {
                    MediaPlayer.Stop();
                    _isMusicPaused = false;
                    CurrentSong = "";
                }
            }
        }
        /// <summary>
        /// Starts a fade from the current MediaPlayer volume to targetVolume, replacing any fade in
        /// progress, and Update applies it frame by frame. A zero or negative duration is rejected,
        /// which also keeps GetVolume from dividing by zero ticks.
        /// </summary>
        public void FadeSong(float targetVolume, TimeSpan duration)
        {
            if (duration <= TimeSpan.Zero)
                throw new ArgumentException("Duration must be a positive value");
            _fadeEffect = new MusicFadeEffect(MediaPlayer.Volume, targetVolume, duration);
            _isFading = true;
        }
        /// <summary>
        /// Source snaps the volume back to where the fade began and Target jumps to its end value.
        /// Any other option leaves the volume wherever the fade had reached. With no fade running,
        /// the call does nothing.
        /// </summary>
        public void CancelFade(FadeCancelOptions option)
        {
            if (_isFading)
            {
                switch (option)
                {
                    case FadeCancelOptions.Source:
                        MediaPlayer.Volume = _fadeEffect.SourceVolume;
                        break;
                    case FadeCancelOptions.Target:
                        MediaPlayer.Volume = _fadeEffect.TargetVolume;
                        break;
                }
                _isFading = false;
            }
        }
        #endregion

        #region Public Sound Effect API
        /// <summary>
        /// Plays a sound effect that was previously loaded, with default parameters
        /// </summary>
        public void PlaySound(string soundName)
        {
            PlaySound(soundName, 1.0f, 0.0f, 0.0f, false);
        }
        public void PlaySound(string soundName, float volume)
        {
            PlaySound(soundName, volume, 0.0f, 0.0f, false);
        }
        /// <summary>
        /// Plays a sound effect that was previously loaded, with full parameter control
        /// </summary>
        public int PlaySound(string soundName, float volume, float pitch, float pan, bool loop)
        {
            // Pooled effect names are matched first and played on a free preallocated instance;
            // any other name is looked up in _sounds and takes a slot in _playingSounds. Only Beam
            // and general sounds return an index a caller can use later. The catch turns any
            // failure into -1.
            try
            {

                // Afterburner is ignored: nothing plays and -1 comes back.
                if (soundName == "Afterburner")
                {
                    return -1;
                }
                // Beam takes the first stopped instance and returns its pool index, which is what
                // StopBeamSound expects. The loop argument does not apply because beam instances
                // loop already, and with all eight busy the request is dropped.
                if (soundName == "Beam")
                {
                    for (int i = 0; i < MaxBeamSounds; i++)
                    {
                        if (beamSounds[i].State == SoundState.Stopped)
                        {
                            beamSounds[i].Volume = volume;

                            beamSounds[i].Pitch = pitch;
                            beamSounds[i].Pan = pan;
                            beamSounds[i].Play();
                            return i;
                        }
                    }

                    return -1;
                }
                else if (soundName == "SpitLaser")
                {
                    // The first stopped instance is reused with the new volume, pitch and pan; if
                    // every instance in the pool is busy, nothing plays.
                    for (int i = 0; i < MaxLaserSounds; i++)
                    {
                        if (laserSounds[i].State == SoundState.Stopped)
                        {
                            laserSounds[i].Volume = volume;

                            laserSounds[i].Pitch = pitch;
                            laserSounds[i].Pan = pan;
                            laserSounds[i].Play();
                            return -1;
                        }
                    }

                    return -1;
                }
                else if (soundName == "RocketLaunch")
                {
                    for (int i = 0; i < MaxRocketSounds; i++)
                    {
                        if (rocketSounds[i].State == SoundState.Stopped)
                        {
                            rocketSounds[i].Volume = volume;

                            rocketSounds[i].Pitch = pitch;
                            rocketSounds[i].Pan = pan;
                            rocketSounds[i].Play();
                            return -1;
                        }
                    }

                    return -1;
                }
                else if (soundName == "Seeker")
                {
                    for (int i = 0; i < MaxSeekerSounds; i++)
                    {
                        if (seekerSounds[i].State == SoundState.Stopped)
                        {
                            seekerSounds[i].Volume = volume;

                            seekerSounds[i].Pitch = pitch;
                            seekerSounds[i].Pan = pan;
                            seekerSounds[i].Play();
                            return -1;
                        }
                    }

                    return -1;
                }
                else if (soundName == "ExplosionCrack")
                {
                    for (int i = 0; i < MaxExplosionSounds; i++)
                    {
                        if (explosionSounds[i].State == SoundState.Stopped)
                        {
                            explosionSounds[i].Volume = volume;

                            explosionSounds[i].Pitch = pitch;
                            explosionSounds[i].Pan = pan;
                            explosionSounds[i].Play();
                            return -1;
                        }
                    }

                    return -1;
                }

                SoundEffect sound;
                // Unknown names throw here, but the catch below converts that into a -1 return.
                if (!_sounds.TryGetValue(soundName, out sound))
                    throw new ArgumentException(string.Format("Sound '{0}' not found", soundName));

                var ret = 0;
                // GetAvailableSoundIndex returns -1 when all 32 slots are taken; then nothing
                // plays and that -1 is returned.
                if ((ret = GetAvailableSoundIndex()) != -1)
                {
                    // A fresh instance is created per play. Update disposes it and frees the slot
                    // once it stops, which for a looped sound only happens through StopSound or
                    // StopAllSounds.
                    _playingSounds[ret] = sound.CreateInstance();
                    _playingSounds[ret].Volume = volume;
                    _playingSounds[ret].IsLooped = loop;
                    _playingSounds[ret].Play();
                    // Started and then paused while disabled, so OnEnabledChanged resumes it along
                    // with the other paused sounds.
                    if (!base.Enabled)
                    {
                        _playingSounds[ret].Pause();
                    }

                    _playingSounds[ret].Volume = volume;

                    _playingSounds[ret].Pitch = pitch;
                    _playingSounds[ret].Pan = pan;
                }

                return ret;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Pan comes from the horizontal offset and volume from the straight-line distance between
        /// soundPos and camera.K.position. Example: offset 1750 gives pan 0.5, offset -5000 clamps
        /// to -1; distance 3500 gives factor 1 - 3500/7000 = 0.5, so baseVolume 0.8 plays at 0.4.
        /// </summary>
        public void PlaySound(string soundName, float baseVolume, float pitch, Camera camera, Vector2 soundPos)
        {
            float dist = Vector2.Distance(camera.K.position, soundPos);

            float xPos = soundPos.X - camera.K.position.X;
            float pan = xPos / (3500);
            pan = MathHelper.Clamp(pan, -1.0f, 1.0f);
            // Beyond 7000 units nothing is played at all.
            if (dist <= MaxSoundDistance)
            {
                float volumeFactor = 1.0f - (dist / MaxSoundDistance);
                PlaySound(soundName, MathHelper.Clamp(baseVolume * volumeFactor, 0.0f, 1.0f), pitch, pan, false);
            }
        }
        /// <summary>
        /// Same attenuation as the positional PlaySound, but the sound loops and its index is
        /// returned. The caller can then pass that index to AdjustVolumeOfPlayingSound and
        /// StopSound, or to StopBeamSound for Beam. Returns -1 when the source is out of range.
        /// </summary>
        public int PlaySoundLooped(string soundName, float baseVolume, float pitch, Camera camera, Vector2 soundPos)
        {
            float dist = Vector2.Distance(camera.K.position, soundPos);

            float xPos = soundPos.X - camera.K.position.X;
            float pan = xPos / (3500);
            pan = MathHelper.Clamp(pan, -1.0f, 1.0f);
            if (dist <= MaxSoundDistance)
            {
                float volumeFactor = 1.0f - (dist / MaxSoundDistance);
                return PlaySound(soundName, MathHelper.Clamp(baseVolume * volumeFactor, 0.0f, 1.0f), pitch, pan, true);
            }
            return -1;
        }

        /// <summary>
        /// Takes indices of _playingSounds only; beam pool indices belong to StopBeamSound.
        /// Anything outside 0..31 throws.
        /// </summary>
        public void StopSound(int index)
        {
            if (index < 0 || index >= MaxSounds)
            {
                throw new ArgumentException("Bad sound effect index");
            }

            // A playing or paused instance is stopped and freed.
            if (_playingSounds[index] != null)
            {
                // An instance that has already stopped is left for Update to dispose on its next
                // pass.
                if (_playingSounds[index].State != SoundState.Stopped)
                {
                    _playingSounds[index].Stop();
                    _playingSounds[index].Dispose();
                    _playingSounds[index] = null;
                }
            }
        }
        /// <summary>
        /// Stops the looped beam instance but keeps it, since pool instances are reused and never
        /// disposed.
        /// </summary>
        public void StopBeamSound(int index)
        {
            if (index < 0 || index >= MaxBeamSounds)
            {
                throw new ArgumentException("Bad sound effect index");
            }

            if (beamSounds[index] != null)
            {
                if (beamSounds[index].State != SoundState.Stopped)
                {
                    beamSounds[index].Stop();
                }
            }
        }
        /// <summary>
        /// Called repeatedly for a looping positional sound so it follows the camera. Only a
        /// playing slot is updated, and a paused or stopped one is left as it is.
        /// </summary>
        public void AdjustVolumeOfPlayingSound(int index, float baseVolume, Camera camera, Vector2 soundPos)
        {
            if (index < 0 || index >= MaxSounds)
            {
                throw new ArgumentException("Bad sound effect index");
            }

            if (_playingSounds[index] != null)
            {
                if (_playingSounds[index].State == SoundState.Playing)
                {
                    float dist = Vector2.Distance(camera.K.position, soundPos);

                    float xPos = soundPos.X - camera.K.position.X;
                    float pan = xPos / (3500);
                    pan = MathHelper.Clamp(pan, -1.0f, 1.0f);
                    if (dist <= MaxSoundDistance)
                    {
                        float volumeFactor = 1.0f - (dist / MaxSoundDistance);
                        _playingSounds[index].Volume = baseVolume * volumeFactor;
                        _playingSounds[index].Pan = pan;
                    }
                    else
                    {
                        _playingSounds[index].Volume = 0;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Stops and frees every general slot and stops the beam instances. The other pools and the
        /// music keep playing.
        /// </summary>
        public void StopAllSounds()
        {
            for (int i = 0; i < _playingSounds.Length; i++)
            {
                if (_playingSounds[i] != null)
                {
                    _playingSounds[i].Stop();
                    _playingSounds[i].Dispose();
                    _playingSounds[i] = null;
                }
            }

            for (int i = 0; i < MaxBeamSounds; i++)
            {
                beamSounds[i].Stop();
            }
        }
        #endregion

        #region Media State event
        /// <summary>
        /// MediaPlayer raises this on any state change, and only a change to Stopped is handled.
        /// That covers both StopSong and a non-repeating song reaching its end. Clearing
        /// _currentSong here is what makes IsSongActive false.
        /// </summary>
        public void UpdateStateChange(object sender, EventArgs eventArgs)
        {
            if (MediaPlayer.State == MediaState.Stopped)
            {
                if (_currentSong != null)
                {
                    _currentSong = null;
                    _isMusicPaused = false;
                    CurrentSong = "";
                }
            }

        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Each frame frees general slots whose instances have stopped, then advances any fade in
        /// progress.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < _playingSounds.Length; i++)
            {
                if (_playingSounds[i] != null)
                    if (_playingSounds[i].State == SoundState.Stopped)
                    {
                        _playingSounds[i].Dispose();
                        _playingSounds[i] = null;
                    }
            }

            // A fade makes no progress while the song is paused through PauseSong. If the music
            // has stopped or is paused because the component is disabled, the fade is dropped and
            // the volume stays where it was.
            if (_isFading && !_isMusicPaused)
            {
                if (_currentSong != null && MediaPlayer.State == MediaState.Playing)
                {
                    // Update returns true on the last step after clamping time to the duration, so
                    // the final GetVolume yields exactly the target. Example: a fade from 1.0 to
                    // 0.0 over 2 s gives 0.75 after 0.5 s.
                    if (_fadeEffect.Update(gameTime.ElapsedGameTime))
                        _isFading = false;
                    MediaPlayer.Volume = _fadeEffect.GetVolume();
                }
                else
                {
                    _isFading = false;
                }
            }
            base.Update(gameTime);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Enabling resumes only instances that are currently Paused, plus the music unless
        /// PauseSong paused it, so sounds that had already stopped stay stopped. Disabling pauses
        /// everything that is playing, and the music.
        /// </summary>
        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            if (base.Enabled)
            {
                for (int i = 0; i < _playingSounds.Length; i++)
                    if (_playingSounds[i] != null)
                        if (_playingSounds[i].State == SoundState.Paused)
                            _playingSounds[i].Resume();
                ResumePool(laserSounds);
                ResumePool(rocketSounds);
                ResumePool(seekerSounds);
                ResumePool(explosionSounds);
                ResumePool(beamSounds);
                if (!_isMusicPaused)
                {
                    MediaPlayer.Resume();
                }
            }
            else
            {
                for (int i = 0; i < _playingSounds.Length; i++)
                    if (_playingSounds[i] != null)
                        if (_playingSounds[i].State == SoundState.Playing)                        
                            _playingSounds[i].Pause();
                PausePool(laserSounds);
                PausePool(rocketSounds);
                PausePool(seekerSounds);
                PausePool(explosionSounds);
                PausePool(beamSounds);
                MediaPlayer.Pause();
            }

            base.OnEnabledChanged(sender, args);
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Linear scan for the first null slot. A stopped instance that is not yet disposed still
        /// occupies its slot until Update clears it.
        /// </summary>
        int GetAvailableSoundIndex()
        {
            for (int i = 0; i < _playingSounds.Length; i++)
            {
                if (_playingSounds[i] == null)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Pool instances are all created in the constructor, so neither this method nor ResumePool
        /// needs a null check.
        /// </summary>
        void PausePool(SoundEffectInstance[] pool)
        {
            for (int i = 0; i < pool.Length; i++)
                if (pool[i].State == SoundState.Playing)
                    pool[i].Pause();
        }

        void ResumePool(SoundEffectInstance[] pool)
        {
            for (int i = 0; i < pool.Length; i++)
                if (pool[i].State == SoundState.Paused)
                    pool[i].Resume();
        }
        #endregion

        #region MusicFadeEffect
        /// <summary>
        /// Linear fade state. Methods are called directly on the _fadeEffect field, so Update
        /// changes that stored struct in place.
        /// </summary>
        struct MusicFadeEffect
        {
            public float SourceVolume;
            public float TargetVolume;
            TimeSpan _time;
            TimeSpan _duration;

            public MusicFadeEffect(float sourceVolume, float targetVolume, TimeSpan duration)
            {
                SourceVolume = sourceVolume;
                TargetVolume = targetVolume;
                _time = TimeSpan.Zero;
                _duration = duration;
            }
            public bool Update(TimeSpan time)
            {
                _time += time;
                if (_time >= _duration)
                {
                    _time = _duration;
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Interpolates by the elapsed fraction of the duration in ticks. The duration is
            /// positive because FadeSong rejects anything else.
            /// </summary>
            public float GetVolume()
            {
                return MathHelper.Lerp(SourceVolume, TargetVolume,
                    (float)_time.Ticks / (float)_duration.Ticks);
            }
        }
        #endregion
    }
}
