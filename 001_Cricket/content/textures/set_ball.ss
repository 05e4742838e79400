<spritesheet name="ball">
	<sprite name="ball">
		<texture name=".\textures\ball.png">
			<transparent>255,0,255</transparent>
		</texture>
		<animation name="base"><frame><x>0</x><y>0</y><w>7</w><h>7</h></frame></animation>
		<animation name="rough"><frame><x>16</x><y>0</y><w>16</w><h>16</h></frame><frame><x>32</x><y>0</y><w>16</w><h>16</h></frame><frame><x>48</x><y>0</y><w>16</w><h>16</h></frame><frame><x>16</x><y>0</y><w>16</w><h>16</h></frame></animation>
	</sprite>
</spritesheet>
