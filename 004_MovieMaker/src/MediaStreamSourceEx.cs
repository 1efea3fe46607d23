/*
 * Wraps a Windows MediaStreamSource and re-raises its five events through public events of the
 * same names. The wrapped source is either passed in ready-made or built here from one or two
 * stream descriptors. Every constructor stores the source first and then subscribes the private
 * forwarders. As a result, subscribers to the wrapper receive the wrapped source as sender,
 * together with the original event args. Properties and methods pass straight through to the
 * wrapped source, and Dispose only drops the reference to it.
 */
using System;
using Windows.Media.Core;
using Windows.Media.Protection;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.Foundation;

namespace MovieMaker
{
  class MediaStreamSourceEx : IDisposable, IMediaSource
  {
    /// <summary>
    /// Set by every constructor before AddHandlers runs, and set to null by Dispose, after which
    /// every property and method here dereferences null.
    /// </summary>
    MediaStreamSource _mediaStreamSource;

    /// <summary>
    /// Wraps an existing source, so the caller's own source object gets the forwarding handlers
    /// attached.
    /// </summary>
    public MediaStreamSourceEx(MediaStreamSource mediaStreamSource)
    {
      _mediaStreamSource = mediaStreamSource;
      AddHandlers();
    }
    public MediaStreamSourceEx(IMediaStreamDescriptor descriptor)
    {
      _mediaStreamSource = new MediaStreamSource(descriptor);
      AddHandlers();
    }
    /// <summary>
    /// Builds one source that carries two streams, one from each given descriptor.
    /// </summary>
    public MediaStreamSourceEx(IMediaStreamDescriptor descriptor, IMediaStreamDescriptor descriptor2)
    {
      _mediaStreamSource = new MediaStreamSource(descriptor, descriptor2);
      AddHandlers();
    }

    /// <summary>
    /// Subscribes each of the five source events once per instance; running it a second time would
    /// attach another copy and deliver every event twice.
    /// </summary>
    private void AddHandlers()
    {
      _mediaStreamSource.Closed += _mediaStreamSource_Closed;
      _mediaStreamSource.Paused += _mediaStreamSource_Paused;
      _mediaStreamSource.SampleRequested += _mediaStreamSource_SampleRequested;
      _mediaStreamSource.Starting += _mediaStreamSource_Starting;
      _mediaStreamSource.SwitchStreamsRequested += _mediaStreamSource_SwitchStreamsRequested;
    }
    /// <summary>
    /// Each forwarder raises the matching public event only when it has subscribers, otherwise the
    /// event is dropped; the sender passed on is the wrapped MediaStreamSource, not this wrapper.
    /// </summary>
    private void _mediaStreamSource_SwitchStreamsRequested(MediaStreamSource sender, MediaStreamSourceSwitchStreamsRequestedEventArgs args)
    {
      if (SwitchStreamsRequested != null)
      {
        SwitchStreamsRequested(sender, args);
      }
    }
    private void _mediaStreamSource_Starting(MediaStreamSource sender, MediaStreamSourceStartingEventArgs args)
    {
      if (Starting != null)
      {
        Starting(sender, args);
      }
    }
    /// <summary>
    /// The args object is handed on unchanged, so a subscriber answers the request by setting its
    /// sample on these same args.
    /// </summary>
    private void _mediaStreamSource_SampleRequested(MediaStreamSource sender, MediaStreamSourceSampleRequestedEventArgs args)
    {
      if (SampleRequested != null)
      {
        SampleRequested(sender, args);
      }
    }
    private void _mediaStreamSource_Paused(MediaStreamSource sender, object args)
    {
      if (Paused != null)
      {
        Paused(sender, args);
      }
    }
    private void _mediaStreamSource_Closed(MediaStreamSource sender, MediaStreamSourceClosedEventArgs args)
    {
      if (Closed != null)
      {
        Closed(sender, args);
      }
    }

    public event TypedEventHandler<MediaStreamSource, MediaStreamSourceClosedEventArgs> Closed;
    public event TypedEventHandler<MediaStreamSource, object> Paused;
    public event TypedEventHandler<MediaStreamSource, MediaStreamSourceSampleRequestedEventArgs> SampleRequested;
    public event TypedEventHandler<MediaStreamSource, MediaStreamSourceStartingEventArgs> Starting;
    public event TypedEventHandler<MediaStreamSource, MediaStreamSourceSwitchStreamsRequestedEventArgs> SwitchStreamsRequested;

    public TimeSpan BufferTime
    {
      get 
      { 
        return _mediaStreamSource.BufferTime; 
      }
      set 
      {
        _mediaStreamSource.BufferTime = value; 
      }
    }

    public bool CanSeek
    {
      get 
      {
        return _mediaStreamSource.CanSeek; 
      }
      set 
      {
        _mediaStreamSource.CanSeek = value; 
      }
    }

    public TimeSpan Duration
    {
      get 
      {
        return _mediaStreamSource.Duration; 
      }
      set 
      {
        _mediaStreamSource.Duration = value; 
      }
    }

    public MediaProtectionManager MediaProtectionManager
    {
      get 
      {
        return _mediaStreamSource.MediaProtectionManager; 
      }
      set 
      {
        _mediaStreamSource.MediaProtectionManager = value; 
      }
    }

    /// <summary>
    /// Read-only here; MusicProperties and VideoProperties return the wrapped source's own property
    /// objects.
    /// </summary>
    public MusicProperties MusicProperties
    {
      get 
      {
        return _mediaStreamSource.MusicProperties; 
      }
    }

    public IRandomAccessStreamReference Thumbnail
    {
      get 
      {
        return _mediaStreamSource.Thumbnail; 
      }
      set 
      {
        _mediaStreamSource.Thumbnail = value; 
      }
    }

    public VideoProperties VideoProperties
    {
      get 
      {
        return _mediaStreamSource.VideoProperties; 
      }
    }

    public void AddProtectionKey(IMediaStreamDescriptor streamDescriptor, byte[] keyIdentifier, byte[] licenseData)
    {
      _mediaStreamSource.AddProtectionKey(streamDescriptor, keyIdentifier, licenseData);
    }

    public void AddStreamDescriptor(IMediaStreamDescriptor descriptor)
    {
      _mediaStreamSource.AddStreamDescriptor(descriptor);
    }

    public void NotifyError(MediaStreamSourceErrorStatus errorStatus)
    {
      _mediaStreamSource.NotifyError(errorStatus);
    }

    public void SetBufferedRange(TimeSpan startOffset, TimeSpan endOffset)
    {
      _mediaStreamSource.SetBufferedRange(startOffset, endOffset);
    }

    /// <summary>
    /// Only clears the reference held here; the wrapped source keeps the forwarding handlers
    /// attached.
    /// </summary>
    public void Dispose()
    {
      _mediaStreamSource = null;      
    }
  }
}
