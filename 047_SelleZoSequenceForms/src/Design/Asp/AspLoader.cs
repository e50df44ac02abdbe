/*
 * Owns the mutable source text of one document and the list of registered fragments whose offsets
 * must follow edits. Fragments use an inclusive end offset, so one of length n at p ends at p + n
 * - 1. Insert, Remove and Move change the string, shift every registered fragment at or after the
 * edit point, and keep the Content fragment spanning the whole text. Fragments that are created
 * but never registered are not shifted.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design.Asp {
    internal class AspLoader {
        string text;
        List<AspTextFragment> fragments;
        AspTextFragment content;

        internal AspLoader(string content) {
            Reset(content);
        }

        internal AspTextFragment Content {
            get { return content; }
        }

        internal string GetText(AspTextFragment fragment) {
            int index = fragment.Start.Offset;
            int count = fragment.Length;
            return GetText(index, count);
        }

        internal string GetText(int position, int length) {
            return text.Substring(position, length);
        }

        internal char GetChar(int position) {
            return text[position];
        }

        /// <summary>
        /// Length 0 gives an end one before the start, as Reset produces for empty text.
        /// </summary>
        internal AspTextFragment CreateFragment(int position, int length) {
            var start = new AspTextPosition(position);
            var end = new AspTextPosition(position + length - 1);
            return CreateFragment(start, end);
        }

        internal AspTextFragment CreateFragment(AspTextPosition start, AspTextPosition end) {
            return new AspTextFragment(start, end, this);
        }

        /// <summary>
        /// Duplicate registrations are ignored, so a fragment is shifted once per edit.
        /// </summary>
        internal void RegisterFragment(AspTextFragment fragment) {
            if (!fragments.Contains(fragment)) {
                fragments.Add(fragment);
            }
        }

        internal void UnregisterFragment(AspTextFragment fragment) {
            fragments.Remove(fragment);
        }

        /// <summary>
        /// Null or empty content changes nothing and returns null. A fragment starting exactly at
        /// the insert point is pushed right, so text inserted at a fragment's start lands before
        /// it. The returned fragment is not registered.
        /// </summary>
        internal AspTextFragment Insert(int position, string content) {
            if (string.IsNullOrEmpty(content)) {
                return null;
            }

            int contentLength = content.Length;
            text = text.Insert(position, content);

            foreach (var fragment in fragments) {
                if (fragment.Start.Offset >= position) {
                    fragment.Start.Offset += contentLength;
                }

                if (fragment.End.Offset >= position) {
                    fragment.End.Offset += contentLength;
                }
            }

            this.content.End.Offset = text.Length - 1;

            return CreateFragment(position, contentLength);
        }

        internal void Remove(AspTextFragment fragment) {
            int position = fragment.Start.Offset;
            int length = fragment.End.Offset - fragment.Start.Offset + 1;
            Remove(position, length);
        }

        /// <summary>
        /// Registered fragments lying wholly inside the removed range are dropped from the list.
        /// For the rest, each offset at or after position moves left by length.
        /// </summary>
        internal void Remove(int position, int length) {
            text = text.Remove(position, length);

            int start = position;
            int end = position + length - 1;
            for (int i = fragments.Count - 1; i >= 0; --i) {
                var fragment = fragments[i];
                if (start <= fragment.Start.Offset && end >= fragment.End.Offset) {
                    fragments.RemoveAt(i);
                } else {
                    if (fragment.Start.Offset >= position) {
                        fragment.Start.Offset -= length;
                    }
                    if (fragment.End.Offset >= position) {
                        fragment.End.Offset -= length;
                    }
                }
            }
            content.End.Offset = text.Length - 1;
        }

        /// <summary>
        /// Fragments wholly inside the moved span are pulled out before the insert so Insert does
        /// not shift them. They are then moved by the distance between the old and new start and
        /// registered with the target. Example: moving 5 characters from 10 to 30 within one loader
        /// makes the target 25 after the cut, so moved fragments shift by 15.
        /// </summary>
        internal static AspTextFragment Move(AspTextFragment fragment, AspLoader sourceLoader, AspLoader targetLoader, int position) {
            string text = fragment.ToString();
            int positionToRemove = fragment.Start.Offset;
            int lastPositionToRemove = fragment.End.Offset;
            int countToRemove = lastPositionToRemove - positionToRemove + 1;
            bool differentLoader = !ReferenceEquals(sourceLoader, targetLoader);

            sourceLoader.text = sourceLoader.text.Remove(positionToRemove, countToRemove);

            var movedFragments = new List<AspTextFragment>();
            for (int i = sourceLoader.fragments.Count - 1; i >= 0; --i) {
                var currentFragment = sourceLoader.fragments[i];
                if (positionToRemove <= currentFragment.Start.Offset && lastPositionToRemove >= currentFragment.End.Offset) {
                    movedFragments.Add(currentFragment);
                    sourceLoader.fragments.RemoveAt(i);
                } else {
                    if (currentFragment.Start.Offset >= positionToRemove) {
                        currentFragment.Start.Offset -= countToRemove;
                    }
                    if (currentFragment.End.Offset >= positionToRemove) {
                        currentFragment.End.Offset -= countToRemove;
                    }
                }
            }

            if (position > lastPositionToRemove && ReferenceEquals(sourceLoader, targetLoader)) {
                position -= countToRemove;
            }
            targetLoader.Insert(position, text);

            int offsetShift = position - positionToRemove;
            for (int i = 0; i < movedFragments.Count; ++i) {
                var currentFragment = movedFragments[i];
                currentFragment.Start.Offset += offsetShift;
                currentFragment.End.Offset += offsetShift;
                if (differentLoader) {
                    currentFragment.Loader = targetLoader;
                }
                targetLoader.fragments.Add(currentFragment);
            }
            // With one loader, Insert has already updated Content's end; a separate source loader
            // needs it done here.
            if (differentLoader) {
                sourceLoader.content.End.Offset = sourceLoader.text.Length - 1;
            }

            return targetLoader.CreateFragment(position, countToRemove);
        }

        /// <summary>
        /// Reuses the existing Content fragment object so holders of it stay valid, and drops every
        /// registration.
        /// </summary>
        internal void Reset(string content) {
            text = content ?? string.Empty;
            fragments = new List<AspTextFragment>();

            if (this.content == null) {
                this.content = CreateFragment(0, text.Length);
            } else {
                this.content.End.Offset = text.Length - 1;
            }
        }

        /// <summary>
        /// Counts characters back to the previous newline. In ab, newline, cd, position 4 gives
        /// column 1.
        /// </summary>
        internal int GetLineOffset(int position) {
            int result = 0;

            for (int i = position - 1; i >= 0; --i) {
                if (text[i] == '\n') {
                    break;
                }

                ++result;
            }

            return result;
        }

        internal int GetLineNumber(int position) {
            int lines = 1;
            int pos = 0;
            while ((pos = text.IndexOf('\n', pos)) != -1 && pos < position) {
                ++lines;
                ++pos;
            }
            return lines;
        }
    }
}
