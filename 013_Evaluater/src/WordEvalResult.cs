/*
 * Describes one scored element of the audio: a score, start and end times, an index, an error code
 * and description, and two strings. Three optional lists of the same type let one result hold
 * child results, so results can nest into a tree of any depth.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evaluater
{
    [Serializable]
    public class WordEvalResult
    {
        /// <summary>
        /// Word score
        /// </summary>
        private float _score = 0.0f;

        /// <summary>
        /// Start time in audio
        /// </summary>
        private double _startTime = 0.0d;
        /// <summary>
        /// End time in audio
        /// </summary>
        private double _endTime = 0.0d;

        #region Optinal

        /// <summary>
        /// The index starts at -1 until it is set, and the error code starts as the string "0", not
        /// a number.
        /// </summary>
        private Int32 _index = -1;
        private string _errorDesc = string.Empty;
        private string _errorCode = "0";
        private string _s1 = string.Empty;
        private string _text = string.Empty;
        #endregion

        #region Opinal in Detail
        /// <summary>
        /// Insert word
        /// </summary>
        private List<WordEvalResult> _insertPhone = null;
        /// <summary>
        /// Repeat word
        /// </summary>
        private List<WordEvalResult> _repeatPhone = null;
        /// <summary>
        /// Phoneme veracity
        /// </summary>
        private List<WordEvalResult> _phonemeVeracity = null;
        #endregion

        /// <summary>
        /// DV exposes _phonemeVeracity, DI exposes _insertPhone and DR exposes _repeatPhone. All
        /// three start null, so check for null before iterating; Json.NET writes them as null when
        /// they are unset.
        /// </summary>
        public List<WordEvalResult> DV
        {
            get { return _phonemeVeracity; }
            set { _phonemeVeracity = value; }
        }

        public List<WordEvalResult> DI
        {
            get { return _insertPhone; }
            set { _insertPhone = value; }
        }

        public List<WordEvalResult> DR
        {
            get { return _repeatPhone; }
            set { _repeatPhone = value; }
        }

        /// <summary>
        /// Times are doubles starting at 0.0, and nothing here checks that ET is not earlier than
        /// ST.
        /// </summary>
        public double ST
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public double ET
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        public int I
        {
            get { return _index; }
            set { _index = value; }
        }

        public float S
        {
            get { return _score; }
            set { _score = value; }
        }


        /// <summary>
        /// EC and ED are plain strings, and nothing here ties them to each other or to any enum.
        /// </summary>
        public string EC
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }

        public string ED
        {
            get { return _errorDesc; }
            set { _errorDesc = value; }
        }

        public string S1
        {
            get { return _s1; }
            set { _s1 = value; }
        }

        public string T
        {
            get { return _text; }
            set { _text = value; }
        }

    }
}
