/*
 * UndoRedo records one edit state: angle, flips, brightness, contrast, invert, sharpen level,
 * position and edited-image path. LimitedStack keeps the newest entry at index 0. When a push goes
 * past capacity, it drops the oldest entry and deletes that entry's image file unless the entry is
 * marked as the origin image. Clear deletes the files of all entries and then empties the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace ImageEditViewModule.ViewModel
{
    public class UndoRedo
    {
        public UndoRedoType ValueType { get; set; }
        public double Angle { get; set; }
        public bool IsHFlip { get; set; }
        public bool IsVFlip { get; set; }
        public double Brightness { get; set; }
        public double Contrast { get; set; }
        public bool IsInvert { get; set; }
        public int SharpenLv { get; set; }
        public double ImgLeft { get; set; }
        public double ImgTop { get; set; }
        public String EditImgPath { get; set; }
        public bool IsOriginImage { get; set; }
        /// <summary>
        /// IsOriginImage stays false here, so the file at imagePath may be deleted when the entry
        /// is evicted or cleared.
        /// </summary>
        public UndoRedo(UndoRedoType valueType, double angle, bool isHFlip, bool isVFlip, double brightness, double contrast, bool isInvert, int sharpenLv, double imgLeft, double imgTop, String imagePath)
        {
            this.ValueType = valueType;
            this.Angle = angle;
            this.IsHFlip = isHFlip;
            this.IsVFlip = isVFlip;
            this.Brightness = brightness;
            this.Contrast = contrast;
            this.IsInvert = isInvert;
            this.SharpenLv = sharpenLv;
            this.ImgLeft = imgLeft;
            this.ImgTop = imgTop;
            this.EditImgPath = imagePath;
        }

        /// <summary>
        /// Used for file-only entries; all the numeric and flag state keeps its default values.
        /// </summary>
        public UndoRedo(UndoRedoType valueType, String imagePath, bool origin)
        {
            this.ValueType = valueType;
            this.EditImgPath = imagePath;
            this.IsOriginImage = origin;
        }

        /// <summary>
        /// Sets only the type; EditImgPath is null, so Delete finds no file to remove.
        /// </summary>
        public UndoRedo(UndoRedoType valueType)
        {
            this.ValueType = valueType;
        }
    }

    class LimitedStack<T> /* Stack<T>-like data structure that has capacity*/
    {
        public int Count
        {
            get
            {
                return this.list.Count;
            }
        }

        /// <summary>
        /// Index 0 is the top of the stack.
        /// </summary>
        public List<T> list = new List<T>();
        private readonly int capacity;

        public LimitedStack(int capacity)
        {
            this.capacity = capacity;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when the stack is empty; the popped entry's file is
        /// not deleted, so it stays with the caller.
        /// </summary>
        internal T Pop()
        {
            // Remove from Head
            T undoRedo = list[0];
            list.RemoveAt(0);
            return undoRedo;
        }

        internal void Push(T state)
        {
            // Insert from Head
            list.Insert(0, state);

            // Example with capacity 3: a fourth push gives Count 4, so the entry at index 3 has
            // its file deleted and is then removed.
            if (list.Count > capacity)
            {
                // Delete from Tail
                Delete(list.Count - 1);
                list.RemoveAt(list.Count - 1);
            }
        }

        internal T Peek()
        {
            // Peek from Head
            return list[0];
        }

        internal void Clear()
        {
            DeleteAll();
            list.Clear();
        }

        internal void Delete(int index)
        {
            T undoRedo = list[index];

            // Uses reflection so any T with an EditImgPath property qualifies; such types must
            // also have a bool IsOriginImage property, since that property is read without a
            // check.
            if (undoRedo.GetType().GetProperties().Any(p => p.Name == "EditImgPath"))
            {
                String path = (String)undoRedo.GetType().GetProperty("EditImgPath").GetValue(undoRedo, null);
                if (!(bool)undoRedo.GetType().GetProperty("IsOriginImage").GetValue(undoRedo, null) && File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// Deletes the files only and leaves the entries in the list; Clear empties the list
        /// afterwards.
        /// </summary>
        internal void DeleteAll()
        {
            for (int i = 0; i < list.Count; i++)
            {
                Delete(i);
            }
        }

    }
}
