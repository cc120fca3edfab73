using System;

//! Converter events callback interface
//! Implemented by client applications to get feedback from the converter
public abstract class ICallback
{
    //! Conversion progress event
    public abstract void OnProgress(short msg);
    //! Conversion abort event.
    public abstract int		 OnAbort();
    //! Non-fatal error notification
    public abstract void OnError(short id, String str, String str1, String str2);
    //! Conversion phase has changed
    public abstract void OnPhase(short phase);
};
