using System;

internal partial class Module
{
    /// <summary>
    /// Bit 0 is set once ApplyThunk has checked the platform.
    /// </summary>
    private static uint thunkInitFlags;

    /// <summary>
    /// The result of ApplyThunk's platform check.
    /// </summary>
    private static bool isWin9xPlatform;

    /// <summary>
    /// An unlocked string's data is shared with one more reference. A locked one is copied into a
    /// new block of its own: the 16-byte header, whose data and allocated lengths sit at offsets 4
    /// and 8, then the characters and their terminator, with a single reference.
    /// </summary>
    public static unsafe ATL.CStringData *CloneData(ATL.CStringData *pData)
    {
        if (!StringDataIsLocked(pData))
        {
            StringDataAddRef(pData);
            return pData;
        }
        int nDataLength = *(int *)((byte *)pData + 4);
        ATL.CStringData *pNewData = (ATL.CStringData *)AllocateMemory((uint)(16 + nDataLength + 1));
        if (pNewData == null)
        {
            AtlThrowOutOfMemory();
        }
        // The new block keeps the source's string manager.
        *(int *)pNewData = *(int *)pData;
        *(int *)((byte *)pNewData + 4) = nDataLength;
        *(int *)((byte *)pNewData + 8) = nDataLength;
        *(int *)((byte *)pNewData + 12) = 1;
        Buffer.MemoryCopy(StringDataGetData(pData), StringDataGetData(pNewData), nDataLength + 1, nDataLength + 1);
        return pNewData;
    }
}
