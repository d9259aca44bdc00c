/*
 * Holds three strings, OSName, OS_ENV and Repo, each exposed through a get/set property that reads
 * and writes its private field directly, with no validation or conversion.
 */
namespace C4Tool
{
    using System;

    public class OSVersionLocation
    {

        /// <summary>
        /// These fields stay null until their properties are set, because no constructor or
        /// initializer assigns them.
        /// </summary>
        private String m_OSname;
        private String m_env;
        private String m_repo;

        public String OSName
        {
            get
            {
                return this.m_OSname;
            }
            set
            {
                this.m_OSname = value;
            }
        }
        public String OS_ENV
        {
            get
            {
                return this.m_env;
            }
            set
            {
                this.m_env = value;
            }
        }
        public String Repo
        {
            get
            {
                return this.m_repo;
            }
            set
            {
                this.m_repo = value;
            }
        }

    }
}
