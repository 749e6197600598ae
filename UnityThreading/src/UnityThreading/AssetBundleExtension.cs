/*
 * Extension methods read the results of Unity asynchronous loads through the project's task
 * system. Each public method wraps a private reader in a Task, stores its input in task.UserData,
 * dispatches the task with UnityThreadHelper.Dispatcher and returns task.Result. The matching
 * private method casts UserData back and reads one Unity property or calls LoadAsync. This lets
 * one chain run from bundle creation to bundle request to asset.
 */
using System;
using UnityEngine;

namespace UnityThreading
{
    public static class AssetBundleExtension
    {
        /// <summary>
        /// Packs the three arguments LoadAsync needs, because a task carries only one UserData
        /// object.
        /// </summary>
        private class AssetBundleLoadJob
        {
            public AssetBundle Bundle;
            public string ObjectName;
            public Type ObjectType;
        }

        public static AssetBundle AsyncGetAssetBundle(this AssetBundleCreateRequest req)
        {
            var task = Task.Create<AssetBundle>(new Func<Task, AssetBundle>(AsyncGetAssetBundle));
            task.UserData = req;
            UnityThreadHelper.Dispatcher.Dispatch(task);
            return task.Result;
        }

        public static AssetBundleRequest AsyncGetAssetBundleRequest(this AssetBundle bundle, string name, Type type)
        {
            var task = Task.Create<AssetBundleRequest>(new Func<Task, AssetBundleRequest>(AsyncGetAssetBundleRequest));
            task.UserData = new AssetBundleLoadJob() { Bundle = bundle, ObjectName = name, ObjectType = type };
            UnityThreadHelper.Dispatcher.Dispatch(task);
            return task.Result;
        }

        public static UnityEngine.Object AsyncGetAsset(this AssetBundleRequest req)
        {
            var task = Task.Create<UnityEngine.Object>(new Func<Task, UnityEngine.Object>(AsyncGetAssetFromAssetBundle));
            task.UserData = req;
            UnityThreadHelper.Dispatcher.Dispatch(task);
            return task.Result;
        }

        public static UnityEngine.Object AsyncGetResource(this ResourceRequest req)
        {
            var task = Task.Create<UnityEngine.Object>(new Func<Task, UnityEngine.Object>(AsyncGetObjectFromResource));
            task.UserData = req;
            UnityThreadHelper.Dispatcher.Dispatch(task);
            return task.Result;
        }

        /// <summary>
        /// The 'as' cast yields null for a UserData of the wrong type, so the property access
        /// throws a NullReferenceException.
        /// </summary>
        private static AssetBundle AsyncGetAssetBundle(Task task)
        {
            return (task.UserData as AssetBundleCreateRequest).assetBundle;
        }

        private static AssetBundleRequest AsyncGetAssetBundleRequest(Task task)
        {
            var job = task.UserData as AssetBundleLoadJob;
            // This starts a further asynchronous load and returns its request, not the asset; pass
            // the result to AsyncGetAsset to obtain the object.
            return job.Bundle.LoadAsync(job.ObjectName, job.ObjectType);

        }

        private static UnityEngine.Object AsyncGetAssetFromAssetBundle(Task task)
        {
            return (task.UserData as AssetBundleRequest).asset;
        }

        private static UnityEngine.Object AsyncGetObjectFromResource(Task task)
        {
            return (task.UserData as ResourceRequest).asset;
        }
    }
}
