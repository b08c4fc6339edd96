/*
 * Wraps a Java native-ad builder in a chained API. Each setter replaces the held reference with
 * whatever the Java call returns, and Build attaches the built Java object to a Native created in
 * the constructor.
 */
using UnityEngine;

namespace Deema
{
    public class BuilderNative
    {

        AndroidJavaObject nativeBuilder;
        Native native;
        public BuilderNative(AndroidJavaObject activity, AndroidJavaObject _builder)
        {
            nativeBuilder = _builder;
            nativeBuilder = nativeBuilder.Call<AndroidJavaObject>("setActivity", activity);
            native = new Native(activity);
        }

        public BuilderNative SetPlacementId(string id)
        {
            
            nativeBuilder = nativeBuilder.Call<AndroidJavaObject>("setPlacementId", id);
            return this;
        }

        public Native Build()
        {
            // The Native instance is created once in the constructor, so a second Build call
            // overwrites nativeObject on the same Native.
            native.nativeObject= nativeBuilder.Call<AndroidJavaObject>("build");
            return native;
        }

    }
}
