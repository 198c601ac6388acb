/*
 * Extends WordEvalResult with a string IS, three floats FS, TS and PS, and a list GB, and can be
 * seeded from an existing word result.
 */
using System;
using System.Collections.Generic;

namespace Evaluater
{    
    /// <summary>
    /// Evaluation result for one sentence
    /// </summary>
    [Serializable]
    public class SentenceEvalResult : WordEvalResult
    {
        public string IS { get; set; }
        public float FS { get; set; }
        public float TS { get; set; }
        public float PS { get; set; }

        private List<WordEvalResult> _garbageInfo = new List<WordEvalResult>();

        public List<WordEvalResult> GB
        {
            get { return _garbageInfo; }
            set { _garbageInfo = value; }
        }

        public SentenceEvalResult()
        { }

        /// <summary>
        /// Copies the scalar and string members but not the DV, DI or DR lists, which stay null
        /// here; GB is a fresh empty list in either constructor.
        /// </summary>
        public SentenceEvalResult(WordEvalResult evalDetail)
        {
            this.ET = evalDetail.ET;
            this.I = evalDetail.I;
            this.S1 = evalDetail.S1;
            this.S = evalDetail.S;
            this.ST = evalDetail.ST;
            this.T = evalDetail.T;
            this.EC=  evalDetail.EC;
            this.ED = evalDetail.ED;
        }
    }
}
