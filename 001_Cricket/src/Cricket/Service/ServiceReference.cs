using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
namespace Cricket.Service {
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class GetMatchScoresCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetMatchScoresCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public object[][] Result {
            get {
                RaiseExceptionIfNecessary();
                return (object[][])results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class GetRankedMatchScoresCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetRankedMatchScoresCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public object[][] Result {
            get {
                RaiseExceptionIfNecessary();
                return (object[][])results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class GetEffortsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetEffortsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public object[][] Result {
            get {
                RaiseExceptionIfNecessary();
                return (object[][])results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class GetRankedEffortsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetRankedEffortsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public object[][] Result {
            get {
                RaiseExceptionIfNecessary();
                return (object[][])results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class GetAllLatestCareerCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetAllLatestCareerCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public object[][] Result {
            get {
                RaiseExceptionIfNecessary();
                return (object[][])results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class GetAllCareerCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetAllCareerCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public string[] Result {
            get {
                RaiseExceptionIfNecessary();
                return (string[])results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class GetLatestCareerCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetLatestCareerCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public string[] Result {
            get {
                RaiseExceptionIfNecessary();
                return (string[])results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class GetAchievementsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetAchievementsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public object[][] Result {
            get {
                RaiseExceptionIfNecessary();
                return (object[][])results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void CreateProfileCompletedEventHandler(object sender, CreateProfileCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void DeregisterProfileCompletedEventHandler(object sender, DeregisterProfileCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void DoesProfileExistCompletedEventHandler(object sender, DoesProfileExistCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void GetAchievementsCompletedEventHandler(object sender, GetAchievementsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void GetAllCareerCompletedEventHandler(object sender, GetAllCareerCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void GetAllLatestCareerCompletedEventHandler(object sender, GetAllLatestCareerCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void GetEffortsCompletedEventHandler(object sender, GetEffortsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void GetLatestCareerCompletedEventHandler(object sender, GetLatestCareerCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void GetMatchScoresCompletedEventHandler(object sender, GetMatchScoresCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void GetPlayersCompletedEventHandler(object sender, GetPlayersCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void GetProfilesCompletedEventHandler(object sender, GetProfilesCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void GetRankedEffortsCompletedEventHandler(object sender, GetRankedEffortsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void GetRankedMatchScoresCompletedEventHandler(object sender, GetRankedMatchScoresCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void IsProfileAvailableCompletedEventHandler(object sender, IsProfileAvailableCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void PostEffortCompletedEventHandler(object sender, PostEffortCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void PostMatchScoreCompletedEventHandler(object sender, PostMatchScoreCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void RegisterProfileCompletedEventHandler(object sender, RegisterProfileCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void UpdateAchievementsCompletedEventHandler(object sender, UpdateAchievementsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void UpdateCareerCompletedEventHandler(object sender, UpdateCareerCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void ValidateProfilePasswordCompletedEventHandler(object sender, ValidateProfilePasswordCompletedEventArgs e);
}
