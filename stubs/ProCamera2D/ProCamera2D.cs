// Stand-in for the ProCamera2D camera library: a camera that follows its weighted targets and zooms, and rooms that report transitions.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    [Serializable]
    public class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH = 1f;
        public float TargetInfluenceV = 1f;
    }

    /// <summary>
    /// Each LateUpdate the camera moves to the influence-weighted mean of its targets (H weights
    /// for x, V for y, z kept), with no smoothing; target durations apply at once.
    /// </summary>
    public class ProCamera2D : MonoBehaviour
    {
        public static ProCamera2D Instance { get; private set; }

        public List<CameraTarget> CameraTargets = new List<CameraTarget>();

        // The zoom under way: the size goes from zoomFrom to zoomTo over zoomDuration.
        bool zooming;
        float zoomFrom, zoomTo, zoomTime, zoomDuration;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f)
        {
            var target = new CameraTarget { TargetTransform = targetTransform, TargetInfluenceH = targetInfluenceH, TargetInfluenceV = targetInfluenceV };
            CameraTargets.Add(target);
            return target;
        }

        public void RemoveCameraTarget(Transform targetTransform, float duration = 0f)
        {
            int i = CameraTargets.FindIndex(t => t.TargetTransform == targetTransform);
            if (i >= 0)
            {
                CameraTargets.RemoveAt(i);
            }
        }

        /// <summary>Adds amount to the camera's orthographic size over duration seconds, linearly.</summary>
        public void Zoom(float zoomAmount, float duration = 1f)
        {
            var cam = GetComponent<Camera>();
            if (cam == null)
            {
                return;
            }
            // A zoom started during another one adds to where that one ends.
            zoomTo = (zooming ? zoomTo : cam.orthographicSize) + zoomAmount;
            zoomFrom = cam.orthographicSize;
            zoomTime = 0;
            zoomDuration = duration;
            zooming = true;
            if (duration <= 0)
            {
                StepZoom(cam);
            }
        }

        void StepZoom(Camera cam)
        {
            zoomTime += Time.deltaTime;
            bool done = zoomTime >= zoomDuration - 1e-4f;
            cam.orthographicSize = done ? zoomTo : Mathf.Lerp(zoomFrom, zoomTo, zoomTime / zoomDuration);
            zooming = !done;
        }

        void LateUpdate()
        {
            float x = 0, y = 0, h = 0, v = 0;
            foreach (var t in CameraTargets)
            {
                if (t.TargetTransform == null)
                {
                    continue;
                }
                var p = t.TargetTransform.position;
                x += p.x * t.TargetInfluenceH;
                y += p.y * t.TargetInfluenceV;
                h += t.TargetInfluenceH;
                v += t.TargetInfluenceV;
            }
            var pos = transform.position;
            transform.position = new Vector3(h > 0 ? x / h : pos.x, v > 0 ? y / v : pos.y, pos.z);
            var cam = GetComponent<Camera>();
            if (zooming && cam != null)
            {
                StepZoom(cam);
            }
        }
    }

    /// <summary>
    /// A room: Dimensions is a world-space box whose x, y is its lower-left (min) corner, as
    /// Rect.Contains reads it (the real library centres it on x, y).
    /// </summary>
    [Serializable]
    public class Room
    {
        public string ID;
        public Rect Dimensions;

        public Room()
        {
        }

        public Room(string id, Rect dimensions)
        {
            ID = id;
            Dimensions = dimensions;
        }
    }

    [Serializable]
    public class RoomEvent : UnityEvent<int, int>
    {
    }

    /// <summary>
    /// Watches the camera's first target: when it passes into another room the events are called
    /// with (current room index, previous room index), indices into Rooms (-1 for none). The room
    /// it starts in is taken silently at Start. A target in no room keeps the current room.
    /// </summary>
    public class ProCamera2DRooms : MonoBehaviour
    {
        public List<Room> Rooms = new List<Room>();
        public RoomEvent OnStartedTransition = new RoomEvent();
        public RoomEvent OnFinishedTransition = new RoomEvent();

        // Kept by reference so that adding or removing rooms does not change it.
        Room current;

        public int CurrentRoomIndex => Rooms.IndexOf(current);

        public Room GetRoom(string roomId) => Rooms.Find(r => r.ID == roomId);

        public void RemoveRoom(string roomId)
        {
            var room = GetRoom(roomId);
            if (room != null)
            {
                Rooms.Remove(room);
            }
        }

        void Start()
        {
            current = ComputeRoom();
        }

        void Update()
        {
            var room = ComputeRoom();
            if (room == current)
            {
                return;
            }
            int previous = CurrentRoomIndex;
            current = room;
            OnStartedTransition.Invoke(CurrentRoomIndex, previous);
            OnFinishedTransition.Invoke(CurrentRoomIndex, previous);
        }

        /// <summary>The current room while the target is still in it, else the first room holding it.</summary>
        Room ComputeRoom()
        {
            var cam = GetComponent<ProCamera2D>() ?? ProCamera2D.Instance;
            if (cam == null || cam.CameraTargets.Count == 0 || cam.CameraTargets[0].TargetTransform == null)
            {
                return current;
            }
            Vector2 p = cam.CameraTargets[0].TargetTransform.position;
            if (current != null && Rooms.Contains(current) && current.Dimensions.Contains(p))
            {
                return current;
            }
            return Rooms.Find(r => r.Dimensions.Contains(p)) ?? current;
        }
    }
}
