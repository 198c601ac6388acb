/*
 * Collects the outcome of one evaluation: an error code, five float scores, the options used,
 * free-form extra data and three lists of sentence results. The three lists and the extra-data
 * table are created empty, while EvalOptions stays null until set. ToString turns the whole object
 * graph into JSON with Json.NET.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evaluater
{
    /// <summary>
    /// Evaluating result
    /// </summary>
    [Serializable]
    public class EvaluatingResult
    {
        /// <summary>
        /// Creating the three lists here means Sentences, Repeat and Insert can be added to at
        /// once; they become null only if a caller assigns null through a setter.
        /// </summary>
        public EvaluatingResult()
        {
            _sentences = new List<SentenceEvalResult>();
            _repeatSentences = new List<SentenceEvalResult>();
            _insertSentences = new List<SentenceEvalResult>();
            
        }

        public int ErrorCode { get; set; }

        /// <summary>
        /// Scores start at 0, and the setters accept any float with no range check.
        /// </summary>
        private float _score = 0.0f;
        public float Score 
        { 
            get
            {
                return _score;
            }
            set
            {
                _score = value;
            }
        }

        private float _accuracyScore = 0.0f;
        public float AccuracyScore
        {
            get
            {
                return _accuracyScore;
            }
            set
            {
                _accuracyScore = value;
            }
        }

        private float _fluencyScore = 0.0f;
        public float FluencyScore
        {
            get
            {
                return _fluencyScore;
            }
            set
            {
                _fluencyScore = value;
            }
        }
        private float _oriScore = 0.0f;
        public float OrigenScore
        {
            get
            {
                return _oriScore;
            }
            set
            {
                _oriScore = value;
            }
        }

        private float _averageScore = 0.0f;
        public float AverageScore
        {
            get
            {
                return _averageScore;
            }
            set
            {
                _averageScore = value;
            }
        }

        /// <summary>
        /// Returns the live table, not a copy, so entries added here become part of AdditionalInfo
        /// and ToString.
        /// </summary>
        public System.Collections.Hashtable GetAdditionalInfo()
        {
            return _htAdditionalInfo;
        }

        public string AdditionalInfo
        {
            get 
            {
                if (_htAdditionalInfo == null)
                {
                    return string.Empty;
                }
                return JsonConvert.SerializeObject(_htAdditionalInfo); 
            }
            // Null or whitespace input is ignored and the old table is kept. Any other text must
            // be valid JSON and replaces the whole table. The literal null leaves the table null,
            // so the getter then yields an empty string.
            set
            {
                if (value == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(value.Trim()))
                {
                    return;
                }

                _htAdditionalInfo = (Hashtable)JsonConvert.DeserializeObject(value, typeof(Hashtable));
            }
        }

        /// <summary>
        /// Although this field is declared after the property, its initializer runs before the
        /// constructor body, so the table exists from the start.
        /// </summary>
        private System.Collections.Hashtable _htAdditionalInfo = new System.Collections.Hashtable();

        private EvalOptions _evalOptions = null;
        public EvalOptions EvalOptions
        {
            get
            {
                return _evalOptions;
            }

            set
            {
                _evalOptions = value;
            }
        }

        private List<SentenceEvalResult> _sentences = null;
        public List<SentenceEvalResult> Sentences
        {
            get
            {
                return _sentences;
            }
            set
            {
                _sentences = value;
            }
        }

        private List<SentenceEvalResult> _repeatSentences = null;
        public List<SentenceEvalResult> Repeat
        {
            get { return _repeatSentences; }
            set { _repeatSentences = value; }
        }

        private List<SentenceEvalResult> _insertSentences = null;
        public List<SentenceEvalResult> Insert
        {
            get { return _insertSentences; }
            set { _insertSentences = value; }
        }

        /// <summary>
        /// Nested SentenceEvalResult objects are written too, including their GB, DV, DI and DR
        /// lists, and AdditionalInfo appears as an escaped JSON string.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

}
