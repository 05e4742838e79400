using System.CodeDom.Compiler;
using System.ComponentModel;

[GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void AddAchievementCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
[GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void AddScoreCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
[GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void ClearCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
[GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void GetAchievementCompletedEventHandler(object sender, GetAchievementCompletedEventArgs e);
[GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void GetChallengesCompletedEventHandler(object sender, GetChallengesCompletedEventArgs e);
[GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void GetPosterCompletedEventHandler(object sender, GetPosterCompletedEventArgs e);
[GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void GetScoresCompletedEventHandler(object sender, GetScoresCompletedEventArgs e);
[GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void PostChallengeCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
[GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void UpdateChallengeCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
