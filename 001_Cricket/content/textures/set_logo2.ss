<spritesheet name="logo2">
	<sprite name="logo2">
		<texture name=".\textures\logo2.png">
			<transparent>255,0,255</transparent>
		</texture>
		<animation name="base"><frame><x>0</x><y>0</y><w>512</w><h>256</h></frame></animation>
	</sprite>
</spritesheet>
