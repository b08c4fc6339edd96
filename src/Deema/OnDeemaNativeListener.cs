/*
 * Implements the Java native-ad listener interface as a proxy, so the Java SDK can report results
 * straight to C#. onSuccess reads the Java result through its getters for version, links, trackers
 * and the title, description and image assets. It copies each value into the matching C# model and
 * passes the assembled DeemaResponseModel to the success delegate. onError turns the error text
 * into an Exception for the error delegate.
 */
using System;
using UnityEngine;

namespace Deema
{
    public class OnDeemaNativeListener : AndroidJavaProxy
    {
        private Native.DeemaNativeListenerDelegate callback;
        private Native.ErrorDeemaNativeListenerDelegate ecallback;
        public OnDeemaNativeListener(Native.DeemaNativeListenerDelegate callback, Native.ErrorDeemaNativeListenerDelegate ecallback)
            : base("angency.deema.sdk.DeemaNativeListener")
        {
            this.callback = callback;
            this.ecallback = ecallback;
        }

        /// <summary>
        /// The Java getters run only when a success delegate was supplied; with a null delegate the
        /// result is ignored.
        /// </summary>
        private void onSuccess(AndroidJavaObject result)
        {
            if(callback != null)
            {
                var version = result.Call<string>("getVersion");
                var linksJava = result.Call<AndroidJavaObject>("getLinks");


                Links links = new Links
                {
                    Url = linksJava.Call<string>("getUrl"),
                    Clicktrackers = linksJava.Call<string[]>("getClicktrackers"),
                };

                var imptrackers = result.Call<string[]>("getImptrackers");

                var jstracker = result.Call<string>("getJstracker");


                var assets = result.Call<AndroidJavaObject>("getAssets");
                // Each asset getter returns a Java object whose string and numeric fields are then
                // read one by one. Methods are looked up by name when called, so these strings
                // must match the Java getters exactly.
                var titel = assets.Call<AndroidJavaObject>("getTitel");
                var description = assets.Call<AndroidJavaObject>("getDescription");
                var image = assets.Call<AndroidJavaObject>("getImage");
                string titelId = titel.Call<string>("getId");
                string titelText = titel.Call<string>("getTitel");

                string descriptionId = description.Call<string>("getId");
                string descriptionText = description.Call<string>("getDescription");

                string imageId = image.Call<string>("getId");
                int width = image.Call<int>("getWidth");
                int height = image.Call<int>("getHeight");

                // The image arrives as raw bytes, and its width and height are stored beside it on
                // ImageDM.
                byte[] imageBytes = image.Call<byte[]>("getImageByteArray");
                AssetsDM assetsDM = new AssetsDM
                {
                    titel = new TitelDM
                    {
                        Id = titelId,
                        Text = titelText,
                    },
                    description = new DescriptionDM
                    {
                        Id = descriptionId,
                        Text = descriptionText,
                    },
                    image = new ImageDM
                    {
                        Id = imageId,
                        Picture = imageBytes,
                        Width = width,
                        Height = height,
                    }
                };

                callback(new DeemaResponseModel
                {
                    Version = version,
                    Links = links,
                    Imptrackers = imptrackers,
                    Jstracker = jstracker,
                    AssetsDM = assetsDM,
                });
                
            }
        }
        /// <summary>
        /// Does nothing when no error delegate was given.
        /// </summary>
        private void onError(String ex)
        {
            if(ecallback != null)
            {
                ecallback(new Exception(ex));
            }
        }
    }
}
