/*
 * Builds one GLSL program. The constructor reads vertex and fragment source from file paths,
 * compiles each stage it is given, then attaches both to a new program and links it. A null path
 * skips that stage, and its id stays 0. Start binds the program for drawing, and Stop binds 0 to
 * return to the fixed-function pipeline.
 */
using System.IO;
using Tao.OpenGl;

namespace Resources.Textures
{
	public class Shader
	{
		public string vertexSource = null;
		public string fragmentSource = null;

		public int vertexId = 0;
		public int fragmentId = 0;
		public int programId = 0;

		/// <summary>
		/// Reads the info log of either a shader id or a program id, so it can check compile or
		/// link results. It returns null when the log is empty.
		/// </summary>
		public string GetLog(int id)
		{
			int[] logLength = new int[1];

	        if(Gl.glIsShader(id))
				Gl.glGetShaderiv(id, Gl.GL_INFO_LOG_LENGTH, logLength);
			else
				Gl.glGetProgramiv(id, Gl.GL_INFO_LOG_LENGTH, logLength);

			// The capacity is the log length that GL reports, and that length includes the
			// terminating null.
			System.Text.StringBuilder log = new System.Text.StringBuilder(logLength[0]);
			int[] len = new int[1];

			if(Gl.glIsShader(id))
				Gl.glGetShaderInfoLog(id, logLength[0], len, log);
			else
				Gl.glGetProgramInfoLog(id, logLength[0], len, log);

			if(log.Length > 0)
			{
				return log.ToString();
			}
				
			return null;
		}
		
		public Shader(string vertex, string fragment)
		{
			vertexSource = vertex == null ? null : File.ReadAllText(vertex);
			fragmentSource = fragment == null ? null : File.ReadAllText(fragment);
			
            vertexId = vertex == null ? 0 : Gl.glCreateShaderObjectARB(Gl.GL_VERTEX_SHADER);
            fragmentId = fragment == null ? 0 : Gl.glCreateShaderObjectARB(Gl.GL_FRAGMENT_SHADER);

            if(vertex != null)
			{            
            
	            Gl.glShaderSourceARB(vertexId, 1, new string[] {vertexSource}, new int[] {vertexSource.Length});             
	            Gl.glCompileShader(vertexId);

			}    
			
			if(fragment != null)
			{
	            Gl.glShaderSourceARB(fragmentId, 1, new string[] {fragmentSource}, new int[] {fragmentSource.Length} );
	            Gl.glCompileShader(fragmentId);
	  
			}
            programId = Gl.glCreateProgram();
            Gl.glAttachObjectARB(programId, vertexId);
            Gl.glAttachObjectARB(programId, fragmentId);
            Gl.glLinkProgramARB(programId);

        }
		
		public void Start()
		{
			Gl.glUseProgramObjectARB(programId);
		}
		
		public void Stop()
		{
			Gl.glUseProgramObjectARB(0);
		}
	}
}
