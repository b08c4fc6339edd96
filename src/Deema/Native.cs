/*
 * Holds a built Java native ad and requests its content. GetObject stores the success and error
 * delegates in static fields and passes them to the Java object inside an OnDeemaNativeListener.
 * OnNative takes a file path, reads the whole file, decodes it with
 * DeemaResponseModel.fromByteArray and calls the stored success delegate. OnErrorNative wraps its
 * text in an Exception for the error delegate.
 */
using System;
using System.IO;
using UnityEngine;

namespace Deema
{
    public class Native : MonoBehaviour
    {
        public AndroidJavaObject nativeObject;
        public AndroidJavaObject currentActivity;
        /// <summary>
        /// These fields are static, so the component on the shared message GameObject sees
        /// delegates set through any Native instance.
        /// </summary>
        static DeemaNativeListenerDelegate _deemaNativeListenerCallback;
        static ErrorDeemaNativeListenerDelegate _errorDeemaNativeListenerDelegate;

        public Native(AndroidJavaObject _activity)
        {
            currentActivity = _activity;
        }
        public delegate void DeemaNativeListenerDelegate(DeemaResponseModel assets);
        public delegate void ErrorDeemaNativeListenerDelegate(Exception ex);
        public void GetObject(
            DeemaNativeListenerDelegate callback =null , 
            ErrorDeemaNativeListenerDelegate ecallback= null
            )
        {
            _deemaNativeListenerCallback = callback;
            _errorDeemaNativeListenerDelegate = ecallback;
            // nativeObject must already be set by BuilderNative.Build before this call.
            nativeObject.Call("getObject", new OnDeemaNativeListener(callback, ecallback));

        }

        public void OnNative(string fileUrl)
        {
           
            if (_deemaNativeListenerCallback == null)
            {
                Debug.LogError("DeemaSDKLog :: Unity:: OnNative method in Builder Native Creashed !!!!");
                return;
            }

            byte[] buff = FileToByteArray(fileUrl);
         
            DeemaResponseModel assetmodel = DeemaResponseModel.fromByteArray(buff);

            _deemaNativeListenerCallback(assetmodel);


        }
        public byte[] FileToByteArray(string fileName)
        {
            byte[] buff = null;
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            // The size comes from FileInfo and the whole file is read in one ReadBytes call;
            // closing the reader also closes the underlying stream.
            long numBytes = new FileInfo(fileName).Length;
            buff = br.ReadBytes((int)numBytes);
            br.Close();
            return buff;
        }

        public void OnErrorNative(string errorMessageNative)
        {
            if(_errorDeemaNativeListenerDelegate == null)
            {
                Debug.LogError("DeemaSDKLog :: Unity:: OnErrorNative method in Builder Native Creashed !!!!");
                return;
            }
            Exception exception = new Exception(message: errorMessageNative);
            _errorDeemaNativeListenerDelegate(ex: exception);
        }

    }
}
