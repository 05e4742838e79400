using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
namespace Cricket.Service {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceSoap", Namespace="http://tempuri.org/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(object[][]))]
    public partial class Service : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback IsProfileAvailableOperationCompleted;
        
        private System.Threading.SendOrPostCallback DoesProfileExistOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidateProfilePasswordOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateProfileOperationCompleted;
        
        private System.Threading.SendOrPostCallback RegisterProfileOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeregisterProfileOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostMatchScoreOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetMatchScoresOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRankedMatchScoresOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostEffortOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetEffortsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRankedEffortsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetProfilesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPlayersOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllLatestCareerOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllCareerOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetLatestCareerOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateCareerOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAchievementsOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateAchievementsOperationCompleted;
        
        /// <remarks/>
        public Service() {
            this.Url = global::Cricket.Properties.Settings.Default.Cricket_Service_Service;
        }
        
        /// <remarks/>
        public event IsProfileAvailableCompletedEventHandler IsProfileAvailableCompleted;
        
        /// <remarks/>
        public event DoesProfileExistCompletedEventHandler DoesProfileExistCompleted;
        
        /// <remarks/>
        public event ValidateProfilePasswordCompletedEventHandler ValidateProfilePasswordCompleted;
        
        /// <remarks/>
        public event CreateProfileCompletedEventHandler CreateProfileCompleted;
        
        /// <remarks/>
        public event RegisterProfileCompletedEventHandler RegisterProfileCompleted;
        
        /// <remarks/>
        public event DeregisterProfileCompletedEventHandler DeregisterProfileCompleted;
        
        /// <remarks/>
        public event PostMatchScoreCompletedEventHandler PostMatchScoreCompleted;
        
        /// <remarks/>
        public event GetMatchScoresCompletedEventHandler GetMatchScoresCompleted;
        
        /// <remarks/>
        public event GetRankedMatchScoresCompletedEventHandler GetRankedMatchScoresCompleted;
        
        /// <remarks/>
        public event PostEffortCompletedEventHandler PostEffortCompleted;
        
        /// <remarks/>
        public event GetEffortsCompletedEventHandler GetEffortsCompleted;
        
        /// <remarks/>
        public event GetRankedEffortsCompletedEventHandler GetRankedEffortsCompleted;
        
        /// <remarks/>
        public event GetProfilesCompletedEventHandler GetProfilesCompleted;
        
        /// <remarks/>
        public event GetPlayersCompletedEventHandler GetPlayersCompleted;
        
        /// <remarks/>
        public event GetAllLatestCareerCompletedEventHandler GetAllLatestCareerCompleted;
        
        /// <remarks/>
        public event GetAllCareerCompletedEventHandler GetAllCareerCompleted;
        
        /// <remarks/>
        public event GetLatestCareerCompletedEventHandler GetLatestCareerCompleted;
        
        /// <remarks/>
        public event UpdateCareerCompletedEventHandler UpdateCareerCompleted;
        
        /// <remarks/>
        public event GetAchievementsCompletedEventHandler GetAchievementsCompleted;
        
        /// <remarks/>
        public event UpdateAchievementsCompletedEventHandler UpdateAchievementsCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IsProfileAvailable", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsProfileAvailable(string name) {
            object[] results = this.Invoke("IsProfileAvailable", new object[] {
                        name});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void IsProfileAvailableAsync(string name) {
            this.IsProfileAvailableAsync(name, null);
        }
        
        /// <remarks/>
        public void IsProfileAvailableAsync(string name, object userState) {
            if ((this.IsProfileAvailableOperationCompleted == null)) {
                this.IsProfileAvailableOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsProfileAvailableOperationCompleted);
            }
            this.InvokeAsync("IsProfileAvailable", new object[] {
                        name}, this.IsProfileAvailableOperationCompleted, userState);
        }
        
        private void OnIsProfileAvailableOperationCompleted(object arg) {
            if ((this.IsProfileAvailableCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsProfileAvailableCompleted(this, new IsProfileAvailableCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DoesProfileExist", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DoesProfileExist(string name) {
            object[] results = this.Invoke("DoesProfileExist", new object[] {
                        name});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void DoesProfileExistAsync(string name) {
            this.DoesProfileExistAsync(name, null);
        }
        
        /// <remarks/>
        public void DoesProfileExistAsync(string name, object userState) {
            if ((this.DoesProfileExistOperationCompleted == null)) {
                this.DoesProfileExistOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDoesProfileExistOperationCompleted);
            }
            this.InvokeAsync("DoesProfileExist", new object[] {
                        name}, this.DoesProfileExistOperationCompleted, userState);
        }
        
        private void OnDoesProfileExistOperationCompleted(object arg) {
            if ((this.DoesProfileExistCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DoesProfileExistCompleted(this, new DoesProfileExistCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ValidateProfilePassword", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ValidateProfilePassword(string name, string password) {
            object[] results = this.Invoke("ValidateProfilePassword", new object[] {
                        name,
                        password});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void ValidateProfilePasswordAsync(string name, string password) {
            this.ValidateProfilePasswordAsync(name, password, null);
        }
        
        /// <remarks/>
        public void ValidateProfilePasswordAsync(string name, string password, object userState) {
            if ((this.ValidateProfilePasswordOperationCompleted == null)) {
                this.ValidateProfilePasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateProfilePasswordOperationCompleted);
            }
            this.InvokeAsync("ValidateProfilePassword", new object[] {
                        name,
                        password}, this.ValidateProfilePasswordOperationCompleted, userState);
        }
        
        private void OnValidateProfilePasswordOperationCompleted(object arg) {
            if ((this.ValidateProfilePasswordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ValidateProfilePasswordCompleted(this, new ValidateProfilePasswordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CreateProfile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CreateProfile(string name) {
            object[] results = this.Invoke("CreateProfile", new object[] {
                        name});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void CreateProfileAsync(string name) {
            this.CreateProfileAsync(name, null);
        }
        
        /// <remarks/>
        public void CreateProfileAsync(string name, object userState) {
            if ((this.CreateProfileOperationCompleted == null)) {
                this.CreateProfileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateProfileOperationCompleted);
            }
            this.InvokeAsync("CreateProfile", new object[] {
                        name}, this.CreateProfileOperationCompleted, userState);
        }
        
        private void OnCreateProfileOperationCompleted(object arg) {
            if ((this.CreateProfileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateProfileCompleted(this, new CreateProfileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/RegisterProfile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool RegisterProfile(string name, string email, string password) {
            object[] results = this.Invoke("RegisterProfile", new object[] {
                        name,
                        email,
                        password});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void RegisterProfileAsync(string name, string email, string password) {
            this.RegisterProfileAsync(name, email, password, null);
        }
        
        /// <remarks/>
        public void RegisterProfileAsync(string name, string email, string password, object userState) {
            if ((this.RegisterProfileOperationCompleted == null)) {
                this.RegisterProfileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRegisterProfileOperationCompleted);
            }
            this.InvokeAsync("RegisterProfile", new object[] {
                        name,
                        email,
                        password}, this.RegisterProfileOperationCompleted, userState);
        }
        
        private void OnRegisterProfileOperationCompleted(object arg) {
            if ((this.RegisterProfileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RegisterProfileCompleted(this, new RegisterProfileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DeregisterProfile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DeregisterProfile(string name, string password) {
            object[] results = this.Invoke("DeregisterProfile", new object[] {
                        name,
                        password});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void DeregisterProfileAsync(string name, string password) {
            this.DeregisterProfileAsync(name, password, null);
        }
        
        /// <remarks/>
        public void DeregisterProfileAsync(string name, string password, object userState) {
            if ((this.DeregisterProfileOperationCompleted == null)) {
                this.DeregisterProfileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeregisterProfileOperationCompleted);
            }
            this.InvokeAsync("DeregisterProfile", new object[] {
                        name,
                        password}, this.DeregisterProfileOperationCompleted, userState);
        }
        
        private void OnDeregisterProfileOperationCompleted(object arg) {
            if ((this.DeregisterProfileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeregisterProfileCompleted(this, new DeregisterProfileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PostMatchScore", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool PostMatchScore(string name, int runs, int wickets, int mode, string battingTeam, string bowlingTeam, float battingStrength, float bowlingStrength, int difficulty) {
            object[] results = this.Invoke("PostMatchScore", new object[] {
                        name,
                        runs,
                        wickets,
                        mode,
                        battingTeam,
                        bowlingTeam,
                        battingStrength,
                        bowlingStrength,
                        difficulty});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void PostMatchScoreAsync(string name, int runs, int wickets, int mode, string battingTeam, string bowlingTeam, float battingStrength, float bowlingStrength, int difficulty) {
            this.PostMatchScoreAsync(name, runs, wickets, mode, battingTeam, bowlingTeam, battingStrength, bowlingStrength, difficulty, null);
        }
        
        /// <remarks/>
        public void PostMatchScoreAsync(string name, int runs, int wickets, int mode, string battingTeam, string bowlingTeam, float battingStrength, float bowlingStrength, int difficulty, object userState) {
            if ((this.PostMatchScoreOperationCompleted == null)) {
                this.PostMatchScoreOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostMatchScoreOperationCompleted);
            }
            this.InvokeAsync("PostMatchScore", new object[] {
                        name,
                        runs,
                        wickets,
                        mode,
                        battingTeam,
                        bowlingTeam,
                        battingStrength,
                        bowlingStrength,
                        difficulty}, this.PostMatchScoreOperationCompleted, userState);
        }
        
        private void OnPostMatchScoreOperationCompleted(object arg) {
            if ((this.PostMatchScoreCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostMatchScoreCompleted(this, new PostMatchScoreCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetMatchScores", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfAnyType")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(NestingLevel=1)]
        public object[][] GetMatchScores(int mode, int page, int pageSize) {
            object[] results = this.Invoke("GetMatchScores", new object[] {
                        mode,
                        page,
                        pageSize});
            return ((object[][])(results[0]));
        }
        
        /// <remarks/>
        public void GetMatchScoresAsync(int mode, int page, int pageSize) {
            this.GetMatchScoresAsync(mode, page, pageSize, null);
        }
        
        /// <remarks/>
        public void GetMatchScoresAsync(int mode, int page, int pageSize, object userState) {
            if ((this.GetMatchScoresOperationCompleted == null)) {
                this.GetMatchScoresOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMatchScoresOperationCompleted);
            }
            this.InvokeAsync("GetMatchScores", new object[] {
                        mode,
                        page,
                        pageSize}, this.GetMatchScoresOperationCompleted, userState);
        }
        
        private void OnGetMatchScoresOperationCompleted(object arg) {
            if ((this.GetMatchScoresCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetMatchScoresCompleted(this, new GetMatchScoresCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetRankedMatchScores", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfAnyType")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(NestingLevel=1)]
        public object[][] GetRankedMatchScores(int mode, int page, int pageSize) {
            object[] results = this.Invoke("GetRankedMatchScores", new object[] {
                        mode,
                        page,
                        pageSize});
            return ((object[][])(results[0]));
        }
        
        /// <remarks/>
        public void GetRankedMatchScoresAsync(int mode, int page, int pageSize) {
            this.GetRankedMatchScoresAsync(mode, page, pageSize, null);
        }
        
        /// <remarks/>
        public void GetRankedMatchScoresAsync(int mode, int page, int pageSize, object userState) {
            if ((this.GetRankedMatchScoresOperationCompleted == null)) {
                this.GetRankedMatchScoresOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRankedMatchScoresOperationCompleted);
            }
            this.InvokeAsync("GetRankedMatchScores", new object[] {
                        mode,
                        page,
                        pageSize}, this.GetRankedMatchScoresOperationCompleted, userState);
        }
        
        private void OnGetRankedMatchScoresOperationCompleted(object arg) {
            if ((this.GetRankedMatchScoresCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRankedMatchScoresCompleted(this, new GetRankedMatchScoresCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PostEffort", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool PostEffort(string name, string player, float value1, float value2, string description, int type, float strength, int mode, string team1, string team2) {
            object[] results = this.Invoke("PostEffort", new object[] {
                        name,
                        player,
                        value1,
                        value2,
                        description,
                        type,
                        strength,
                        mode,
                        team1,
                        team2});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void PostEffortAsync(string name, string player, float value1, float value2, string description, int type, float strength, int mode, string team1, string team2) {
            this.PostEffortAsync(name, player, value1, value2, description, type, strength, mode, team1, team2, null);
        }
        
        /// <remarks/>
        public void PostEffortAsync(string name, string player, float value1, float value2, string description, int type, float strength, int mode, string team1, string team2, object userState) {
            if ((this.PostEffortOperationCompleted == null)) {
                this.PostEffortOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostEffortOperationCompleted);
            }
            this.InvokeAsync("PostEffort", new object[] {
                        name,
                        player,
                        value1,
                        value2,
                        description,
                        type,
                        strength,
                        mode,
                        team1,
                        team2}, this.PostEffortOperationCompleted, userState);
        }
        
        private void OnPostEffortOperationCompleted(object arg) {
            if ((this.PostEffortCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostEffortCompleted(this, new PostEffortCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetEfforts", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfAnyType")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(NestingLevel=1)]
        public object[][] GetEfforts(int mode, int type, int page, int pageSize) {
            object[] results = this.Invoke("GetEfforts", new object[] {
                        mode,
                        type,
                        page,
                        pageSize});
            return ((object[][])(results[0]));
        }
        
        /// <remarks/>
        public void GetEffortsAsync(int mode, int type, int page, int pageSize) {
            this.GetEffortsAsync(mode, type, page, pageSize, null);
        }
        
        /// <remarks/>
        public void GetEffortsAsync(int mode, int type, int page, int pageSize, object userState) {
            if ((this.GetEffortsOperationCompleted == null)) {
                this.GetEffortsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetEffortsOperationCompleted);
            }
            this.InvokeAsync("GetEfforts", new object[] {
                        mode,
                        type,
                        page,
                        pageSize}, this.GetEffortsOperationCompleted, userState);
        }
        
        private void OnGetEffortsOperationCompleted(object arg) {
            if ((this.GetEffortsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetEffortsCompleted(this, new GetEffortsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetRankedEfforts", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfAnyType")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(NestingLevel=1)]
        public object[][] GetRankedEfforts(int mode, int type, int page, int pageSize) {
            object[] results = this.Invoke("GetRankedEfforts", new object[] {
                        mode,
                        type,
                        page,
                        pageSize});
            return ((object[][])(results[0]));
        }
        
        /// <remarks/>
        public void GetRankedEffortsAsync(int mode, int type, int page, int pageSize) {
            this.GetRankedEffortsAsync(mode, type, page, pageSize, null);
        }
        
        /// <remarks/>
        public void GetRankedEffortsAsync(int mode, int type, int page, int pageSize, object userState) {
            if ((this.GetRankedEffortsOperationCompleted == null)) {
                this.GetRankedEffortsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRankedEffortsOperationCompleted);
            }
            this.InvokeAsync("GetRankedEfforts", new object[] {
                        mode,
                        type,
                        page,
                        pageSize}, this.GetRankedEffortsOperationCompleted, userState);
        }
        
        private void OnGetRankedEffortsOperationCompleted(object arg) {
            if ((this.GetRankedEffortsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRankedEffortsCompleted(this, new GetRankedEffortsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetProfiles", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetProfiles() {
            object[] results = this.Invoke("GetProfiles", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void GetProfilesAsync() {
            this.GetProfilesAsync(null);
        }
        
        /// <remarks/>
        public void GetProfilesAsync(object userState) {
            if ((this.GetProfilesOperationCompleted == null)) {
                this.GetProfilesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetProfilesOperationCompleted);
            }
            this.InvokeAsync("GetProfiles", new object[0], this.GetProfilesOperationCompleted, userState);
        }
        
        private void OnGetProfilesOperationCompleted(object arg) {
            if ((this.GetProfilesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetProfilesCompleted(this, new GetProfilesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetPlayers", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetPlayers(string profile) {
            object[] results = this.Invoke("GetPlayers", new object[] {
                        profile});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void GetPlayersAsync(string profile) {
            this.GetPlayersAsync(profile, null);
        }
        
        /// <remarks/>
        public void GetPlayersAsync(string profile, object userState) {
            if ((this.GetPlayersOperationCompleted == null)) {
                this.GetPlayersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPlayersOperationCompleted);
            }
            this.InvokeAsync("GetPlayers", new object[] {
                        profile}, this.GetPlayersOperationCompleted, userState);
        }
        
        private void OnGetPlayersOperationCompleted(object arg) {
            if ((this.GetPlayersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPlayersCompleted(this, new GetPlayersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetAllLatestCareer", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfAnyType")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(NestingLevel=1)]
        public object[][] GetAllLatestCareer() {
            object[] results = this.Invoke("GetAllLatestCareer", new object[0]);
            return ((object[][])(results[0]));
        }
        
        /// <remarks/>
        public void GetAllLatestCareerAsync() {
            this.GetAllLatestCareerAsync(null);
        }
        
        /// <remarks/>
        public void GetAllLatestCareerAsync(object userState) {
            if ((this.GetAllLatestCareerOperationCompleted == null)) {
                this.GetAllLatestCareerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllLatestCareerOperationCompleted);
            }
            this.InvokeAsync("GetAllLatestCareer", new object[0], this.GetAllLatestCareerOperationCompleted, userState);
        }
        
        private void OnGetAllLatestCareerOperationCompleted(object arg) {
            if ((this.GetAllLatestCareerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllLatestCareerCompleted(this, new GetAllLatestCareerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetAllCareer", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetAllCareer(string profile, string player, int level) {
            object[] results = this.Invoke("GetAllCareer", new object[] {
                        profile,
                        player,
                        level});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void GetAllCareerAsync(string profile, string player, int level) {
            this.GetAllCareerAsync(profile, player, level, null);
        }
        
        /// <remarks/>
        public void GetAllCareerAsync(string profile, string player, int level, object userState) {
            if ((this.GetAllCareerOperationCompleted == null)) {
                this.GetAllCareerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllCareerOperationCompleted);
            }
            this.InvokeAsync("GetAllCareer", new object[] {
                        profile,
                        player,
                        level}, this.GetAllCareerOperationCompleted, userState);
        }
        
        private void OnGetAllCareerOperationCompleted(object arg) {
            if ((this.GetAllCareerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllCareerCompleted(this, new GetAllCareerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetLatestCareer", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetLatestCareer(string profile, string player, int level) {
            object[] results = this.Invoke("GetLatestCareer", new object[] {
                        profile,
                        player,
                        level});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void GetLatestCareerAsync(string profile, string player, int level) {
            this.GetLatestCareerAsync(profile, player, level, null);
        }
        
        /// <remarks/>
        public void GetLatestCareerAsync(string profile, string player, int level, object userState) {
            if ((this.GetLatestCareerOperationCompleted == null)) {
                this.GetLatestCareerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLatestCareerOperationCompleted);
            }
            this.InvokeAsync("GetLatestCareer", new object[] {
                        profile,
                        player,
                        level}, this.GetLatestCareerOperationCompleted, userState);
        }
        
        private void OnGetLatestCareerOperationCompleted(object arg) {
            if ((this.GetLatestCareerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLatestCareerCompleted(this, new GetLatestCareerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UpdateCareer", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateCareer(string profile, string player, string data, int level) {
            object[] results = this.Invoke("UpdateCareer", new object[] {
                        profile,
                        player,
                        data,
                        level});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateCareerAsync(string profile, string player, string data, int level) {
            this.UpdateCareerAsync(profile, player, data, level, null);
        }
        
        /// <remarks/>
        public void UpdateCareerAsync(string profile, string player, string data, int level, object userState) {
            if ((this.UpdateCareerOperationCompleted == null)) {
                this.UpdateCareerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateCareerOperationCompleted);
            }
            this.InvokeAsync("UpdateCareer", new object[] {
                        profile,
                        player,
                        data,
                        level}, this.UpdateCareerOperationCompleted, userState);
        }
        
        private void OnUpdateCareerOperationCompleted(object arg) {
            if ((this.UpdateCareerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateCareerCompleted(this, new UpdateCareerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetAchievements", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfAnyType")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(NestingLevel=1)]
        public object[][] GetAchievements() {
            object[] results = this.Invoke("GetAchievements", new object[0]);
            return ((object[][])(results[0]));
        }
        
        /// <remarks/>
        public void GetAchievementsAsync() {
            this.GetAchievementsAsync(null);
        }
        
        /// <remarks/>
        public void GetAchievementsAsync(object userState) {
            if ((this.GetAchievementsOperationCompleted == null)) {
                this.GetAchievementsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAchievementsOperationCompleted);
            }
            this.InvokeAsync("GetAchievements", new object[0], this.GetAchievementsOperationCompleted, userState);
        }
        
        private void OnGetAchievementsOperationCompleted(object arg) {
            if ((this.GetAchievementsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAchievementsCompleted(this, new GetAchievementsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UpdateAchievements", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateAchievements(string name, int score, string achievements) {
            object[] results = this.Invoke("UpdateAchievements", new object[] {
                        name,
                        score,
                        achievements});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateAchievementsAsync(string name, int score, string achievements) {
            this.UpdateAchievementsAsync(name, score, achievements, null);
        }
        
        /// <remarks/>
        public void UpdateAchievementsAsync(string name, int score, string achievements, object userState) {
            if ((this.UpdateAchievementsOperationCompleted == null)) {
                this.UpdateAchievementsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateAchievementsOperationCompleted);
            }
            this.InvokeAsync("UpdateAchievements", new object[] {
                        name,
                        score,
                        achievements}, this.UpdateAchievementsOperationCompleted, userState);
        }
        
        private void OnUpdateAchievementsOperationCompleted(object arg) {
            if ((this.UpdateAchievementsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateAchievementsCompleted(this, new UpdateAchievementsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }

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
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class CreateProfileCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal CreateProfileCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public bool Result {
            get {
                RaiseExceptionIfNecessary();
                return (bool)results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class DeregisterProfileCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal DeregisterProfileCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public bool Result {
            get {
                RaiseExceptionIfNecessary();
                return (bool)results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class DoesProfileExistCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal DoesProfileExistCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public bool Result {
            get {
                RaiseExceptionIfNecessary();
                return (bool)results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class GetPlayersCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetPlayersCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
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
    public class GetProfilesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetProfilesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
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
    public class IsProfileAvailableCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal IsProfileAvailableCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public bool Result {
            get {
                RaiseExceptionIfNecessary();
                return (bool)results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class PostEffortCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal PostEffortCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public bool Result {
            get {
                RaiseExceptionIfNecessary();
                return (bool)results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class PostMatchScoreCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal PostMatchScoreCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public bool Result {
            get {
                RaiseExceptionIfNecessary();
                return (bool)results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class RegisterProfileCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal RegisterProfileCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public bool Result {
            get {
                RaiseExceptionIfNecessary();
                return (bool)results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class UpdateAchievementsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal UpdateAchievementsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public bool Result {
            get {
                RaiseExceptionIfNecessary();
                return (bool)results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class UpdateCareerCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal UpdateCareerCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public bool Result {
            get {
                RaiseExceptionIfNecessary();
                return (bool)results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class ValidateProfilePasswordCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ValidateProfilePasswordCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public bool Result {
            get {
                RaiseExceptionIfNecessary();
                return (bool)results[0];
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
