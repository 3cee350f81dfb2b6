namespace MelriLor.Advertising
{
    public enum CacheAdResponse
    {
        /// <summary>
        /// Later members count up from 0, so NotSupported is 3; default(CacheAdResponse) equals
        /// SendingRequest.
        /// </summary>
        SendingRequest = 0, // in the process of requesting an ad
        RequestStillInProgress, // a request has already been sent
        AdAlreadyCached, // a request has already been succesfully cached
        NotSupported, // caching not supported
    }
}
