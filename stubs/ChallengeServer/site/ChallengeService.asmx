<%@ WebService Language="C#" Class="Stubs.ChallengeService" %>
